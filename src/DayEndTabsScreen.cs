/*
 * Animates the day-end tab tally with cups of tabs. ShowNormal and ShowCompetition walk the 11
 * day-stat values, adding a reward row and tabs for positive values and a penalty row and a
 * removal otherwise, updating Jack.Tabs as they go and clearing the day stats afterwards. The
 * competition version then computes Carter's points, drops them into his cup, commits the
 * competition totals and records JackWon. A static instance, set in Awake and cleared in
 * OnDestroy, lets other code call RemoveTabs, OnTabDropped and PlayTabTouch; these do nothing when
 * no screen exists.
 */
using System;
using System.Collections;
using UnityEngine;

public class DayEndTabsScreen : MonoBehaviour
{
	[SerializeField]
	public Animator CameraAnimator;

	[SerializeField]
	private AudioSource AudioSource;

	[SerializeField]
	private AudioClip[] TabOnTableSound;

	[SerializeField]
	private AudioClip[] TabOnStackSound;

	[SerializeField]
	private AudioClip LotsOfTabsSound;

	[SerializeField]
	private AudioClip[] TabTouchSound;

	[Space(10f)]
	[SerializeField]
	private TabsInACup JacksTabs;

	[SerializeField]
	private GameObject CountTitle;

	[SerializeField]
	private TMPro.TextMeshProUGUI TotalTabCount;

	[SerializeField]
	private GameObject TotalCountTitle;

	[Space(10f)]
	[SerializeField]
	private TabChangeUIItem TabRewardUIItemPrefab;

	[SerializeField]
	private TabChangeUIItem TabPenaltyUIItemPrefab;

	[SerializeField]
	private Transform RewardsRoot;

	[SerializeField]
	private Transform PenaltiesRoot;

	[Space(10f)]
	[SerializeField]
	private GameObject CarterTitle;

	[SerializeField]
	private GameObject CarterMug;

	[SerializeField]
	private TabsInACup CarterTabs;

	private int lastInitialActiveTab;

	/// <summary>
	/// Increases every frame in Update and resets when a drop sound plays, so drops less than 0.2 s
	/// apart stay silent.
	/// </summary>
	private float timeSinceLastDrop;

	/// <summary>
	/// Set once the player continues in ShowNormal. It switches drop sounds from the stack clips to
	/// the table clips.
	/// </summary>
	private bool droppingTabsOnTheTable;

	private static DayEndTabsScreen instance;

	/// <summary>
	/// Makes only the first drop after that switch play LotsOfTabsSound.
	/// </summary>
	private bool firstTab = true;

	/// <summary>
	/// Starts at -1 so the first Update with a visible counter always writes the text.
	/// </summary>
	private int lastTotal = -1;

	/// <summary>
	/// Set at the end of ShowCompetition.
	/// </summary>
	public bool JackWon
	{
		get;
		private set;
	}

	/// <summary>
	/// Shows the daily tally without Carter's cup or the total counter. After the optional
	/// tutorial, it animates the rewards and penalties into Jack's cup and waits for the player to
	/// continue.
	/// </summary>
	public IEnumerator ShowNormal()
	{
		CustomCursor.FadeOut();
		CarterMug.SetActive(false);
		CarterTitle.gameObject.SetActive(false);
		CarterTabs.Hide();
		TotalCountTitle.SetActive(false);
		CountTitle.SetActive(false);
		TotalTabCount.gameObject.SetActive(false);
		JacksTabs.SetInitialCount(GameManager.State.Jack.Tabs);
		yield return new WaitForSeconds(0.5f);
		yield return ShowTutorial();
		bool stoppedBeforePenalties = false;
		// Casts 0 to 10 to DayStatTypes and skips stats with zero count. Positive tabs count as
		// rewards; zero or negative tabs count as penalties.
		for (int i = 0; i < 11; i++)
		{
			DayStatTypes stat = (DayStatTypes)i;
			int count = GameManager.State.DayStats.GetCount(stat);
			if (count == 0)
			{
				continue;
			}
			int tabs = GameManager.State.DayStats.GetTabs(stat);
			if (tabs > 0)
			{
				AddRewardItem(stat, count, tabs);
			}
			else
			{
				// Before the first penalty only, waits until every reward tab has landed in the
				// cup, so removals start after additions. Later penalties don't pause again.
				if (!stoppedBeforePenalties)
				{
					stoppedBeforePenalties = true;
					yield return new WaitForSeconds(1f);
					yield return new WaitUntil(() => JacksTabs.TabsToAdd == 0);
					yield return new WaitForSeconds(1f);
				}
				AddPenaltyItem(stat, count, tabs);
			}
			yield return new WaitForSeconds(0.75f);
		}
		// Cleared only after every stat has been read.
		GameManager.State.DayStats.Clear();
		yield return new WaitUntil(() => JacksTabs.TabsToAdd == 0 && JacksTabs.TabsToRemove == 0);
		CameraAnimator.SetTrigger("ShowContinue");
		// Continues only when no window is open and a Submit press or left click arrives.
		yield return new WaitUntil(() => !WindowManager.AnyWindowOpen && (InputManager.GetButtonDown(InputActions.Submit) || InputManager.GetMouseButtonDown(0)));
		// From here on drops use the table clips, and the first one plays the large-pile clip.
		droppingTabsOnTheTable = true;
		CameraAnimator.SetTrigger("Continue");
		yield return new WaitForSeconds(2f);
	}

	/// <summary>
	/// Competition version of the tally: shows both cups with today's counts and the running total,
	/// tallies Jack's stats, then adds Carter's daily points and compares the two.
	/// </summary>
	public IEnumerator ShowCompetition()
	{
		CustomCursor.FadeOut();
		CarterTabs.ShowTodayCount = true;
		CarterTabs.Show();
		CarterMug.SetActive(true);
		CarterTitle.gameObject.SetActive(true);
		TotalCountTitle.SetActive(true);
		CountTitle.SetActive(true);
		TotalTabCount.gameObject.SetActive(true);
		TotalTabCount.text = GameManager.State.Jack.Tabs.ToString();
		CarterTabs.SetInitialCount(GameManager.State.Jack.CarterRemainingTabs);
		JacksTabs.ShowTodayCount = true;
		JacksTabs.SetInitialCount(GameManager.State.Jack.Tabs);
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds(1f);
		bool stoppedBeforePenalties = false;
		for (int i = 0; i < 11; i++)
		{
			DayStatTypes stat = (DayStatTypes)i;
			int count = GameManager.State.DayStats.GetCount(stat);
			if (count == 0)
			{
				continue;
			}
			int tabs = GameManager.State.DayStats.GetTabs(stat);
			if (tabs > 0)
			{
				AddRewardItem(stat, count, tabs);
			}
			else
			{
				if (!stoppedBeforePenalties)
				{
					stoppedBeforePenalties = true;
					yield return new WaitForSeconds(1f);
					yield return new WaitUntil(() => JacksTabs.TabsToAdd == 0);
					TotalTabCount.text = GameManager.State.Jack.Tabs.ToString();
					yield return new WaitForSeconds(1f);
				}
				AddPenaltyItem(stat, count, tabs);
			}
			yield return new WaitForSeconds(0.75f);
		}
		GameManager.State.DayStats.Clear();
		// Carter's competition total minus Jack's total including today. Example: Carter 30 and
		// Jack 20 with 6 today gives 4. GetCarterPoints turns the day and this gap into Carter's
		// points.
		int tabsDifference = GameManager.State.Jack.CarterCompetitionTabs - (GameManager.State.Jack.CompetitionTabs + JacksTabs.TodayCount);
		int carterPoints = GameParametersDatabase.Instance.GetCarterPoints(GameManager.State.Day, tabsDifference);
		// A tie with Jack's daily count gives Carter one extra point, so the day never ends level.
		// Example: both at 6 gives Carter 7.
		if (carterPoints == JacksTabs.TodayCount)
		{
			carterPoints++;
		}
		// Carter's cup, which showed his remaining tabs, is emptied so only today's points appear
		// in it.
		CarterTabs.SetInitialCount(0);
		yield return new WaitUntil(() => JacksTabs.TabsToAdd == 0 && JacksTabs.TabsToRemove == 0);
		yield return new WaitForSeconds(1f);
		CameraAnimator.SetTrigger("ShowCarter");
		yield return new WaitForSeconds(1f);
		// Adds Carter's points one tab at a time, waiting for each to finish animating.
		for (int i = 0; i < carterPoints; i++)
		{
			CarterTabs.AddTabs(1);
			yield return new WaitUntil(() => CarterTabs.TabsToAdd == 0);
		}
		// The competition totals and Carter's spending balance are updated only after the
		// animation.
		GameManager.State.Jack.CompetitionTabs += JacksTabs.TodayCount;
		GameManager.State.Jack.CarterRemainingTabs += carterPoints;
		GameManager.State.Jack.CarterCompetitionTabs += carterPoints;
		yield return new WaitForSeconds(1f);
		CameraAnimator.SetTrigger("ShowContinue");
		yield return new WaitUntil(() => !WindowManager.AnyWindowOpen && (InputManager.GetButtonDown(InputActions.Submit) || InputManager.GetMouseButtonDown(0)));
		CameraAnimator.SetTrigger("Continue");
		// After the tie adjustment above, a tie here always means Carter won.
		JackWon = (JacksTabs.TodayCount > carterPoints);
		yield return BaseWindowSingleton<CompetitionDayResultWindow>.Instance.Show(JackWon);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Called by the shop's UpdateUI. Jack's removal passes true as the second argument only
	/// outside competition days; Carter's always passes false.
	/// </summary>
	public static void RemoveTabs(bool jack, int count)
	{
		if (!(instance == null))
		{
			if (jack)
			{
				instance.JacksTabs.RemoveTabs(count, !GameManager.State.IsCompetitionDays);
			}
			else
			{
				instance.CarterTabs.RemoveTabs(count, false);
			}
		}
	}

	public void BringInShiftBackground()
	{
		CameraAnimator.SetTrigger("Exit");
	}

	public static void OnTabDropped()
	{
		if (!(instance == null))
		{
			instance.OnTabDroppedIntenal();
		}
	}

	public static void PlayTabTouch()
	{
		if (!(instance == null))
		{
			SoundUtility.PlayOneShot(instance.TabTouchSound, instance.AudioSource);
		}
	}

	/// <summary>
	/// The first drop onto the table plays the pile clip without touching the timer. Otherwise, a
	/// table or stack clip plays at most once per 0.2 s, and drops in between are silent.
	/// </summary>
	private void OnTabDroppedIntenal()
	{
		if (firstTab && droppingTabsOnTheTable)
		{
			firstTab = false;
			SoundUtility.PlayOneShot(LotsOfTabsSound, AudioSource);
		}
		else if (!(timeSinceLastDrop < 0.2f))
		{
			timeSinceLastDrop = 0f;
			if (droppingTabsOnTheTable)
			{
				SoundUtility.PlayOneShot(TabOnTableSound, AudioSource);
			}
			else
			{
				SoundUtility.PlayOneShot(TabOnStackSound, AudioSource);
			}
		}
	}

	/// <summary>
	/// Adds a reward row and queues the tabs into Jack's cup. Jack.Tabs is raised at once, ahead of
	/// the cup animation.
	/// </summary>
	private void AddRewardItem(DayStatTypes stat, int count, int tabs)
	{
		SoundEffectManager.PlaySound("TabsScreen Plus");
		TabChangeUIItem tabChangeUIItem = UnityEngine.Object.Instantiate(TabRewardUIItemPrefab);
		tabChangeUIItem.transform.SetParent(RewardsRoot, false);
		tabChangeUIItem.Initialize(tabs, DayStatTypesExtensions.GetDescription(stat, count));
		JacksTabs.AddTabs(tabs);
		GameManager.State.Jack.Tabs += tabs;
	}

	/// <summary>
	/// Here tabs is zero or negative. It is negated for the cup, added to Jack.Tabs, and the total
	/// is then floored at 0. Example: 5 tabs with a -8 penalty leaves 0.
	/// </summary>
	private void AddPenaltyItem(DayStatTypes stat, int count, int tabs)
	{
		SoundEffectManager.PlaySound("TabsScreen Minus");
		TabChangeUIItem tabChangeUIItem = UnityEngine.Object.Instantiate(TabPenaltyUIItemPrefab);
		tabChangeUIItem.transform.SetParent(PenaltiesRoot, false);
		tabChangeUIItem.Initialize(tabs, DayStatTypesExtensions.GetDescription(stat, count));
		JacksTabs.RemoveTabs(-tabs, true);
		GameManager.State.Jack.Tabs += tabs;
		if (GameManager.State.Jack.Tabs < 0)
		{
			GameManager.State.Jack.Tabs = 0;
		}
	}

	/// <summary>
	/// Active only once the game is initialized and before day 29. It advances the drop timer and
	/// rewrites the total counter only when the counter is visible and Jack.Tabs has changed.
	/// </summary>
	private void Update()
	{
		if (GameManager.GameInitialized && GameManager.State.Day < 29)
		{
			timeSinceLastDrop += Time.deltaTime;
			if (TotalTabCount.gameObject.activeInHierarchy && GameManager.State.Jack.Tabs != lastTotal)
			{
				lastTotal = GameManager.State.Jack.Tabs;
				TotalTabCount.text = GameManager.State.Jack.Tabs.ToString();
			}
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Shows the tabs tutorial while its settings flag is false. It brings the cursor back, waits
	/// for the message callback to close the window, then sets the flag and saves the settings so
	/// it stays set.
	/// </summary>
	private IEnumerator ShowTutorial()
	{
		if (!GameSettings.Current.Tutorial.TabsTutorial)
		{
			CustomCursor.FadeIn();
			bool showingTutorial = true;
			BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowIcon(TutorialIcons.Tabs);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("TabsTutorial"), TutorialArrows.None, new Vector2(0f, -150f), false, delegate
			{
				BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
				showingTutorial = false;
			}, TutorialArrows.None);
			yield return new WaitWhile(() => showingTutorial);
			CustomCursor.FadeOut();
			GameSettings.Current.Tutorial.TabsTutorial = true;
			GameSettings.Current.Save();
		}
	}
}
