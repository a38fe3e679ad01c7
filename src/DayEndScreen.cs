/*
 * Runs the end-of-day sequence when the screen starts. Up to TabsScreenLastDay it steps through
 * the tab, shop and competition result windows; after that it goes straight to the next-shift
 * choice. A static instance lets ShowWhiteScreen reach the scene object and does nothing when none
 * exists.
 */
using System.Collections;
using UnityEngine;

public class DayEndScreen : MonoBehaviour
{
	[SerializeField]
	private DayEndTabsScreen TabScreen;

	[SerializeField]
	private GameObject WhiteScreen;

	private static DayEndScreen instance;

	public static void ShowWhiteScreen()
	{
		if (instance != null)
		{
			instance.WhiteScreen.SetActive(value: true);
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

	private IEnumerator Start()
	{
		MusicManager.Instance.StopMusic(1f);
		RenderSettings.ambientLight = new Color(0.867f, 0.867f, 0.867f, 1f);
		// EndTheDay is skipped when the state already marks the day as ended.
		if (!GameManager.State.DayEnded)
		{
			GameManager.EndTheDay();
		}
		XBoxOneStatsManager.UpdateStats();
		if (GameManager.State.Day <= GameParametersDatabase.Instance.TabsScreenLastDay)
		{
			BaseWindowSingleton<DayEndShopWindow>.PreloadWindow();
			if (GameManager.State.Jack.Tabs < 0)
			{
				GameManager.State.Jack.Tabs = 0;
			}
			// These totals are read before CheckTabsEarned and the tab screens run, then passed to
			// the results window as the earlier counts.
			int carterTabs = GameManager.State.Jack.CarterCompetitionTabs;
			int jackTabs = GameManager.State.Jack.CompetitionTabs;
			GameManager.State.DayStats.CheckTabsEarned();
			if (GameManager.State.IsCompetitionDays)
			{
				yield return TabScreen.ShowCompetition();
			}
			else
			{
				yield return TabScreen.ShowNormal();
			}
			// The shop's flag is true on normal days and, on competition days, only when TabScreen
			// reports that Jack won.
			yield return BaseWindowSingleton<DayEndShopWindow>.Instance.Show(!GameManager.State.IsCompetitionDays || TabScreen.JackWon);
			if (GameManager.State.IsCompetitionDays)
			{
				yield return BaseWindowSingleton<CompetitionTotalResultWindow>.Instance.Show(jackTabs, carterTabs);
			}
			TabScreen.CameraAnimator.SetTrigger("Exit");
			BaseWindowSingleton<TomorrowShiftSelectWindow>.PreloadWindow();
			yield return new WaitForSeconds(2f);
			BaseWindowSingleton<TomorrowShiftSelectWindow>.Instance.Show();
		}
		else
		{
			TabScreen.CameraAnimator.SetTrigger("Hide");
			// On the day before NumDays the final-day screen replaces the normal shift choice.
			if (GameManager.State.Day == GameParametersDatabase.Instance.NumDays - 1)
			{
				BaseWindowSingleton<FinalDayTomorrowShiftScreen>.Instance.Show();
			}
			else
			{
				BaseWindowSingleton<TomorrowShiftSelectWindow>.Instance.Show();
			}
		}
	}
}
