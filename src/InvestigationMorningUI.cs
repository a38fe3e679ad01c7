/*
 * Runs the morning sequence: it shows the investigation morning screen and waits until that screen
 * is closed. It then shows a gang screen for each qualifying gang in order, and finally the active
 * assault, or loads the music room when there is none. Each gang screen's close callback resumes
 * the search at the next index. Update hides the top panel whenever no assault is active.
 */
using System.Collections;
using UnityEngine;

public class InvestigationMorningUI : MonoBehaviour
{
	[SerializeField] private MapTopPanel topPanel;

	private IEnumerator Start()
	{
		InvestigationMorningScreen.Instance.Show();

		yield return new WaitWhile(() => { return InvestigationMorningScreen.Instance.IsOpen; });

		ShowGangs(0);
	}

	private void ShowGangs(int index)
	{
		Gang gangToShow = null;
		// Scans forward from index for the first qualifying gang; if none is found, it moves on to
		// the assault.
		while(index < GameManager.State.Gangs.Items.Count)
		{
			var gang = GameManager.State.Gangs.Items[index];
			var shouldBeOpened = GangShouldBeOpened(gang);
			if(shouldBeOpened)
			{
				gangToShow = gang;
				break;
			}
			index++;
		}

		if(gangToShow == null)
		{
			ShowAssault();
			return;
		}

		ScreenFade.FadeIn();
		GangScreen.Instance.Show(gangToShow, () =>
		{
			ShowGangs(index + 1);
		}, false);
	}

	private void ShowAssault()
	{
		if (GameManager.State.Assaults.ActiveAssault != null)
		{
			ScreenFade.FadeIn();
			AssaultScreen.Instance.Show(GameManager.State.Assaults.ActiveAssault, () => GameLevelManager.LoadMusicRoom());
			topPanel.Show();
		}
		else
		{
			GameLevelManager.LoadMusicRoom();
		}
	}

	private void Update()
	{
		if (!GameManager.GameInitialized)
			return;

		if (GameManager.State.Assaults.ActiveAssault == null && topPanel.IsVisible)
			topPanel.Hide();
	}

	/// <summary>
	/// A gang qualifies when it is active and at least one member can be interrogated, or can be
	/// tortured once torture is unlocked.
	/// </summary>
	private bool GangShouldBeOpened(Gang gang)
	{
		var shouldBeOpened = false;
		foreach (var member in gang.Members)
		{
			if (member.CanBeInterrogated || (member.CanBeTortured && GameManager.State.Gangs.TortureUnlocked))
			{
				shouldBeOpened = true;
				break;
			}
		}

		return gang.IsActive && shouldBeOpened;
	}
}
