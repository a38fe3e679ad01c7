/*
 * Tracks one suspect of an investigation: identity texts, the evidence frames found for that
 * suspect, a five-slot order puzzle, and progress through indictment, arrest and trial. New finds
 * sit in NewFrames until MakeAllFramesOld moves them to FoundFrames; frame 6 is the one
 * AddWrongFrame adds and AddRandomFrames draws only when canBeWrong. The database record and
 * Investigation are not stored, so OnDeserialization must be given the owning investigation after
 * loading. DoTrial schedules verdict windows through DayManager, and closing a verdict window sets
 * IsConvicted or IsExonerated.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class SuspectInvestigation
{
	public SuspectInvestigation()
	{
		this.Sequence = new int[5];
		this.FoundFrames = new List<int>();
	}

	public SuspectInvestigation(Investigation investigation, InvestigationData.InvestigationSuspectData data)
	{
		this.Investigation = investigation;
		this.InvestigationId = investigation.Id;
		this.SuspectIndex = data.Index;
		this.data = data;
		this.NewFrames = new List<int>();
		this.FoundFrames = new List<int>();
		this.Sequence = new int[5];
	}

	public string InvestigationId { get; set; }

	[XmlIgnore]
	public Investigation Investigation { get; private set; }

	public int SuspectIndex { get; set; }

	public int Version { get; set; }

	[XmlIgnore]
	public bool IsGuilty
	{
		get
		{
			// Suspect index 1 is the guilty one; indices start at 1, as OnDeserialization shows.
			return this.SuspectIndex == 1;
		}
	}

	public Sprite Portrait
	{
		get
		{
			return InvestigationDatabase.GetSuspectPortrait(this.InvestigationId, this.SuspectIndex);
		}
	}

	public string FullName
	{
		get
		{
			return TextDatabase.Localize(InvestigationDatabase.GetSuspectNameId(this.InvestigationId, this.SuspectIndex), true);
		}
	}

	public string FirstName
	{
		get
		{
			// Splits only at the first separator, so any later separators stay in Surname; Surname
			// needs at least one separator in the name, or the [1] index throws.
			return this.FullName.Split(TextDatabase.GetNameSeperator(), 2)[0];
		}
	}

	public string Surname
	{
		get
		{
			return this.FullName.Split(TextDatabase.GetNameSeperator(), 2)[1];
		}
	}

	public string Title
	{
		get
		{
			// Key joins id, tag and index, for example INV0001_SUSPECTTITLE2 for suspect 2.
			return TextDatabase.Localize(this.InvestigationId + "_SUSPECTTITLE" + this.SuspectIndex, true);
		}
	}

	public string Description
	{
		get
		{
			return TextDatabase.Localize(this.InvestigationId + "_SUSPECTDESC" + this.SuspectIndex, true);
		}
	}

	public string DayLocationId
	{
		get
		{
			return this.data.DayLocationId;
		}
	}

	public string DayLocationDescription
	{
		get
		{
			return TextDatabase.Localize(this.InvestigationId + "_SUSPECTDAYDESC" + this.SuspectIndex, true);
		}
	}

	public string NightLocationId
	{
		get
		{
			return this.data.NightLocationId;
		}
	}

	public string NightLocationDescription
	{
		get
		{
			return TextDatabase.Localize(this.InvestigationId + "_SUSPECTNIGHTDESC" + this.SuspectIndex, true);
		}
	}

	[XmlIgnore]
	public int ArrestScore
	{
		get
		{
			// Read from the database record, so it is available only after that record has been
			// bound.
			return this.data.ArrestScore;
		}
	}

	public List<int> NewFrames { get; set; }

	public List<int> FoundFrames { get; set; }

	[XmlIgnore]
	public int FramesCount
	{
		get
		{
			// Counts found and new frames together.
			return this.FoundFrames.Count + this.NewFrames.Count;
		}
	}

	public int[] Sequence { get; set; }

	public bool SequenceCompleted
	{
		get
		{
			// True only when the slots hold 1, 2, 3, 4, 5 in that order, so a fresh array of zeros
			// is incomplete.
			for (int i = 0; i < 5; i++)
			{
				if (this.Sequence[i] != i + 1)
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool Indicted { get; set; }

	public bool IsArrested { get; set; }

	public int DayArrested { get; set; }

	public bool IsConvicted { get; set; }

	public bool IsExonerated { get; set; }

	public bool WaitingForConviction
	{
		get
		{
			// True once indicted and while no verdict has been recorded.
			return this.Indicted && !this.IsConvicted && !this.IsExonerated;
		}
	}

	public Sprite GetFrameImage(int frame)
	{
		return InvestigationDatabase.GetInvestigationFrame(this.InvestigationId, this.SuspectIndex, frame);
	}

	public string GetFrameDescription(int frame)
	{
		// Key joins id, _FRAME, suspect index and frame with no separator, for example
		// INV0001_FRAME23 for suspect 2, frame 3.
		return TextDatabase.Localize(string.Concat(new object[]
		{
			this.InvestigationId,
			"_FRAME",
			this.SuspectIndex,
			frame
		}), true);
	}

	public void OnDeserialization(Investigation investigation)
	{
		this.Investigation = investigation;
		InvestigationData investigationData = InvestigationDatabase.Instance[this.InvestigationId];
		// Suspects is indexed from 0, while SuspectIndex starts at 1.
		this.data = investigationData.Suspects[this.SuspectIndex - 1];
	}

	public bool AddFrame(int frame)
	{
		// A frame already present in either list is refused with false.
		if (this.FoundFrames.Contains(frame) || this.NewFrames.Contains(frame))
		{
			return false;
		}
		this.NewFrames.Add(frame);
		return true;
	}

	public void MakeAllFramesOld()
	{
		// Found frames keep their order, and the new ones are appended after them.
		this.FoundFrames.AddRange(this.NewFrames);
		this.NewFrames.Clear();
	}

	public bool IsFrameInSequence(int frame)
	{
		for (int i = 0; i < this.Sequence.Length; i++)
		{
			if (this.Sequence[i] == frame)
			{
				return true;
			}
		}
		return false;
	}

	public bool AddWrongFrame()
	{
		// Puts frame 6 straight into FoundFrames, bypassing NewFrames; returns false when it is
		// already known.
		if (!this.FoundFrames.Contains(6) && !this.NewFrames.Contains(6))
		{
			this.FoundFrames.Add(6);
			return true;
		}
		return false;
	}

	public bool AddRandomFrames(int count, bool canBeWrong)
	{
		List<int> list = new List<int>();
		// Candidates are frames 1 to 5, plus 6 when canBeWrong, that are not yet known; up to
		// count of them go straight into FoundFrames in random order. With 1, 2 and 3 known, count
		// 5 and canBeWrong false, 4 and 5 are added and true is returned; false means nothing was
		// added, as with count 0.
		for (int i = 1; i <= 6; i++)
		{
			if (i != 6 || canBeWrong)
			{
				if (!this.FoundFrames.Contains(i) && !this.NewFrames.Contains(i))
				{
					list.Add(i);
				}
			}
		}
		bool result = false;
		while (list.Count > 0 && count > 0)
		{
			result = true;
			count--;
			this.FoundFrames.Add(list.PopRandomItem<int>());
		}
		return result;
	}

	public void Indict()
	{
		this.Indicted = true;
		// The flag is set before the investigation is notified, so its handler already sees this
		// suspect as indicted.
		this.Investigation.OnSuspectIndicted();
	}

	public void Arrest()
	{
		this.IsArrested = true;
		this.DayArrested = GameManager.State.Day;
		// The guilty suspect of INV0018 also flags the sniper as arrested.
		if (this.Investigation.Id == "INV0018" && this.IsGuilty)
		{
			GameManager.State.Sniper.Arrested = true;
		}
	}

	public void OnArrestFailed(bool dayLocation)
	{
		// Queues a new arrest assignment for the same location kind, but only while the shift runs
		// and the suspect is still free.
		if (!GameManager.State.ShiftFinished && !this.IsArrested)
		{
			InvestigationArrest be = new InvestigationArrest(this, dayLocation);
			DayManager.Instance.AddAssignmentInstanly(be);
		}
	}

	public void DoTrial()
	{
		// A guilty suspect is always convicted; an innocent one can still be convicted through the
		// judge offer when a judge is available, and is otherwise exonerated.
		if (this.IsGuilty)
		{
			this.ShowGuiltyVerdict();
			return;
		}
		if (GameManager.State.Investigations.IsJudgeAvailable)
		{
			DayManager.ScheduleAction(6f, delegate()
			{
				string message = string.Format(TextDatabase.Localize("InvestigationJudgeMessage", true), this.Investigation.Title, this.FullName);
				// Offers the JudgeBribe amount; accepting unlocks the achievement, runs the normal
				// guilty verdict and may start or close this investigation's gang.
				BaseWindowSingleton<ConfirmationWithImageWindow>.Instance.Show(TextDatabase.Localize("InvestigationJudgeTitle", true), null, message, AssetCategory.Messages, "Investigation Judge", GameParametersDatabase.Instance.JudgeBribe, TextDatabase.Localize("Accept", true), TextDatabase.Localize("Refuse", true), delegate(bool accept)
				{
					if (accept)
					{
						AchievementsManager.UnlockAchievement(Achievements.JusticeForAll);
						this.ShowGuiltyVerdict();
						this.GiveGangSecondChanceIfNeeded();
					}
					else
					{
						this.ShowInnocentVerdict();
					}
				}, true);
			});
			return;
		}
		this.ShowInnocentVerdict();
	}

	private void ShowGuiltyVerdict()
	{
		DayManager.ScheduleAction(6f, delegate()
		{
			string message = string.Format(TextDatabase.Localize("InvestigationGuiltyMessage", true), this.Investigation.Title, this.FullName);
			BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("InvestigationGuiltyTitle", true), null, message, AssetCategory.Messages, "Investigation Guilty", "Court Order", MessageItemTypes.Investigation, delegate()
			{
				// Conviction is recorded only when the player closes the verdict window, followed
				// by the stat count and closing the case.
				this.IsConvicted = true;
				GameManager.State.DayStats.GuiltyVerdicts++;
				this.Investigation.CloseCase();
			}, null);
		});
	}

	private void GiveGangSecondChanceIfNeeded()
	{
		string text = null;
		int gangMemberIndexByInvestigation = GangDatabase.Instance.GetGangMemberIndexByInvestigation(this.Investigation.Id, out text);
		// A member index of 1 with no active gang starts that gang's investigation and reruns
		// CheckSpecialConditions so its triggers see the new gang.
		if (!string.IsNullOrEmpty(text) && gangMemberIndexByInvestigation == 1 && GameManager.State.Gangs[text] == null)
		{
			Gang gang = new Gang();
			gang.Initialize(text);
			GameManager.State.Gangs.StartInvestigation(gang, false);
			GameManager.State.InYourFaceMissions.CheckSpecialConditions();
		}
		// A member index above 1 closes the gang if it is active.
		if (!string.IsNullOrEmpty(text) && gangMemberIndexByInvestigation > 1)
		{
			Gang gang2 = GameManager.State.Gangs[text];
			if (gang2 != null)
			{
				gang2.Close();
			}
		}
	}

	private void ShowInnocentVerdict()
	{
		DayManager.ScheduleAction(6f, delegate()
		{
			string message = string.Format(TextDatabase.Localize("InvestigationInnocentMessage", true), this.Investigation.Title, this.FullName);
			BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("InvestigationInnocentTitle", true), null, message, AssetCategory.Messages, "Investigation Innocent", "Court Order", MessageItemTypes.Investigation, delegate()
			{
				// The innocent path marks the suspect exonerated, reopens the investigation
				// screen, and shows the wrong-suspect message after that.
				this.IsExonerated = true;
				BaseWindowSingleton<InvestigationScreen>.Instance.Show(this.Investigation, delegate()
				{
					string subtitle = string.Format(TextDatabase.Localize("InvestigationWrongSuspectSubtitle", true), this.FullName);
					BaseWindowSingleton<SimpleMessageWindow>.Instance.Show(TextDatabase.Localize("InvestigationWrongSuspectTitle", true), subtitle, TextDatabase.Localize("InvestigationWrongSuspectMessage", true), delegate()
					{
					});
				}, null, false);
			}, null);
		});
	}

	private InvestigationData.InvestigationSuspectData data;

	private const float judgeMessageTime = 5f;

	private const float verdictTime = 6f;
}
