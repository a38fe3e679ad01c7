/*
 * Runs a multi-day event about the male cops on the current shift, with Choices.Count serving as
 * the stage. Stage 0 offers the event from a random male cop. Stage 1 singles out the most tired
 * one as the whiner and asks again near the day's end. At stage 2 the whiner is kept off duty and
 * then killed the next morning, or, two days after a refusal, a paid alternative is offered.
 * Accept and Refuse adjust the male cops' happiness. GetWhinerCopId and GetMaleCops are shared by
 * every phase.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

public class InYourFaceMission1 : InYourFaceBase
{
	/// <summary>
	/// Saved id of the chosen cop. The ignored WhinerCop property looks it up in the employee
	/// collection on each access.
	/// </summary>
	public string WhinerCopId { get; set; }

	[XmlIgnore]
	public Employee WhinerCop { get { return GameManager.State.Employees[WhinerCopId]; } }

	public override void InitializeNewDay()
	{
		// At stage 2, a second choice of true with a living whiner keeps the event running and
		// keeps him off duty. Any other case ends the event here.
		if (Choices.Count == 2)
		{
			if (Choices[1] && !WhinerCop.IsDead)
			{
				if (WhinerCop.IsWorkingToday)
					GameManager.State.Employees.MakeCopAbsent(WhinerCop);
			}
			else
				IsDone = true;
		}
	}

	public override void OnShiftScreen()
	{
		if (Choices.Count == 1)
		{
			WhinerCopId = GetWhinerCopId();
			if (WhinerCopId == null)
			{
				IsDone = true;
				return;
			}
			Message = TextDatabase.Localize(Id + "_TEXT2_1");
			ShiftStartScreen.AddMessageOnShiftScreen(WhinerCop, Message);
		}
	}

	public override void OnMorningMessage()
	{
		if ((Choices.Count == 2) && Choices[1] && !IsDone)
		{
			WhinerCop.Kill();
			var resultMessage = string.Format(TextDatabase.Localize(Id + "_YES2"), WhinerCop.FirstName);
			DayManager.ScheduleAction(0f, () => ShowWindow(null, resultMessage, 3));
			IsDone = true;
		}

		if ((Choices.Count == 1) && !IsDone)
		{
			// Fires two hours before the day ends. If the whiner died in the meantime, a new one
			// is picked, and the message names the dead one, whose first name is read before the
			// id changes.
			DayManager.ScheduleAction(GameManager.State.DayLengthInHours - 2f, () =>
			{
				if (!WhinerCop.IsDead)
					Message = TextDatabase.Localize(Id + "_TEXT2_2");
				else
				{
					var name = WhinerCop.FirstName;
					WhinerCopId = GetWhinerCopId();
					if (WhinerCopId == null)
					{
						IsDone = true;
						return;
					}
					Sender = WhinerCop.FullName;
					Message = string.Format(TextDatabase.Localize(Id + "_TEXT2_3"), name);
				}
				EmployeeConfirmationWindow.Instance.Show(WhinerCop, Message, 0, true, accepted =>
				{
					if (accepted)
						Accept();
					else
						Refuse();
				});
			});
		}
	}

	public override void OnMapUpdate(Action<bool> callback)
	{
		switch (Choices.Count)
		{
			case 0:
				var cops = GetMaleCops();
				if (cops.Count == 0)
				{
					callback(false);
					return;
				}
				Sender = cops.GetRandomItem().FullName;
				Message = TextDatabase.Localize(Id + "_TEXT1");
				ShowConfirmationWindow(1, () => callback(true));
				break;

			case 1:
				break;

			case 2:
				// The paid offer appears only on exactly the second day after DayAccepted:
				// accepted on day 5, shown on day 7.
				if (!Choices[1] && (DayAccepted + 2 == GameManager.State.Day))
				{
					cops = GetMaleCops();
					var cop = cops.GetRandomItem();
					if (cop == null)
					{
						IsDone = true;
						return;
					}
					Message = TextDatabase.Localize(Id + "_TEXT3");
					EmployeeConfirmationWindow.Instance.Show(cop, Message, Data.Choices[Choices.Count].MoneyYes, true, accepted =>
					{
						if (accepted)
						{
							// Math.Abs makes the charge positive whatever sign MoneyYes is stored
							// with.
							GameManager.State.Jack.SpendMoney(Math.Abs(Data.Choices[Choices.Count].MoneyYes));
							Accept();
						}
						else
							Refuse();
					});
				}
				break;
		}
	}

	public override void OnConcludeTheDay()
	{
		// Stages 1 to 3 each cost every male cop on shift 2 energy at the day's end; stage 0 costs
		// nothing.
		switch (Choices.Count)
		{
			case 0:
				break;

			case 1:
				var copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.Energy -= 2;
				break;

			case 2:
				copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.Energy -= 2;
				break;

			case 3:
				copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.Energy -= 2;
				break;
		}
	}

	public override void Accept()
	{
		base.Accept();
		switch (Choices.Count)
		{
			case 1:
			{
				var copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.ChangeHappiness(2);

				var resultMessage = TextDatabase.Localize(Id + "_YES1");
				MessageList.ScheduleNewMessage(Title, string.Empty, MessageItemTypes.Generic, () => ShowWindow(null, resultMessage, 2, () => { }), null, GameManager.State.DayLengthInHours - 1f);
			}
			break;

			case 2:
				break;

			case 3:
			{
				var copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.ChangeHappiness(2);
			}
			break;
		}
	}

	public override void Refuse()
	{
		base.Refuse();
		switch (Choices.Count)
		{
			case 1:
				var copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.ChangeHappiness(-2);
				IsDone = true;
				break;

			case 2:
				break;

			case 3:
				copsM0 = GetMaleCops();
				foreach (var cop in copsM0)
					cop.Stats.ChangeHappiness(-2);
				IsDone = true;
				break;
		}
	}

	private string GetWhinerCopId()
	{
		var copsM0 = GetMaleCops();
		if (copsM0.Count == 0)
			return null;
		// Ties go to the first cop in list order: energies 5, 3, 3 pick the second cop.
		var minEnergy = copsM0.Min(cop => cop.Stats.Energy);
		var copM0 = copsM0.Find(cop => cop.Stats.Energy == minEnergy);
		return copM0 != null ? copM0.Id : null;
	}

	private List<Employee> GetMaleCops()
	{
		// CurrentShiftCops is read only after GetCops runs, and the filter keeps only male cops.
		GetCops();
		var copsM0 = CurrentShiftCops.FindAll(cop => cop.Gender == GenderTypes.Male);
		return copsM0;
	}
}
