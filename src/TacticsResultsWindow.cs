/*
 * Builds the end-of-battle report, then walks the player through a chain of follow-up windows when
 * the report is closed. Show switches input to the default map, opens the window and starts a
 * coroutine. The coroutine fills the arrested and killed counts and one card per cop, then plays
 * the professionalism animations after one second. OnClose destroys the cards and chains each
 * collected loot entry, then each item, then the cop level-up window and an employee message. Only
 * after that does it call the stored callback, so the caller resumes only after every follow-up
 * window has closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TacticsResultsWindow : BaseWindowSingleton<TacticsResultsWindow>
{
	[SerializeField] TextMeshProUGUI NumArrested;
	[SerializeField] TextMeshProUGUI NumKilled;
	[SerializeField] EmployeeCardReport CopCardTemplate;
	[SerializeField] Transform CopListRoot;
	Battle battle;
	Action callback;
	List<EmployeeCardReport> cards = new List<EmployeeCardReport>();
	List<EmployeeCardReport> reportCards = new List<EmployeeCardReport>();

	public void Show(Battle battle, Action callback)
	{
		InputManager.CurrentMapCategory = InputMapCategories.Default;
		this.battle = battle;
		this.callback = callback;
        Open();
		StartCoroutine(Initialize());
	}

	IEnumerator Initialize()
	{
		// On success the enemies still alive are reported as arrested; on failure the arrested
		// count is always zero.
		if (battle.MissionSuccessfull)
		{
            NumArrested.text = battle.PhaseController.EnemyPhase.EnemiesAlive.ToString();
        }
        else
		{
            NumArrested.text = "0";
		}
		NumKilled.text = battle.PhaseController.EnemyPhase.EnemiesKilled.ToString();
		for (int i = 0; i < GameManager.State.Tactics.Cops.Count; i++)
		{
            var cop = GameManager.State.Tactics.Cops[i];
            AddCopCard(cop);
        }
		// The achievement check reads the stored stats counter, which must reach 5 or more.
		if (GameManager.State.Stats.NumTacticsWithoutDeath >= 5)
		{
			AchievementsManager.UnlockAchievement(Achievements.CaesarTheMerciful);
		}
        // The one-second delay lets the window and cards appear before the professionalism changes
        // animate.
        yield return new WaitForSeconds(1f);
        PlayProfessionalismAnimation();
    }

	protected override void OnClose()
    {
		// Cards are destroyed before the follow-up windows open, so a later Show starts with an
		// empty list.
		foreach (var card in cards)
		{
			Destroy(card.gameObject);
		}
		cards.Clear();
		reportCards.Clear();

        ShowLoot(0, () => {
			var cops = GameManager.State.Tactics.Cops;
			CopLevelUpWindow.Instance.Show(cops, () => {
				EmployeeMessageWindow.Instance.ShowFeministMessage(() => {
					// The callback is cleared before it runs, so it cannot fire twice from this
					// window.
					var cb = callback;
					callback = null;
					cb();
				});
			});
        });
    }

	/// <summary>
	/// Shows the loot entries one at a time, each starting from the previous message's close
	/// callback. With 2 loot entries and 1 item the calls run ShowLoot(0), (1), (2), then
	/// ShowItems(0), (1), then the callback.
	/// </summary>
	void ShowLoot(int index, Action callback)
	{
        // A failed mission skips both loot and items and continues straight to the callback.
        if (battle.MissionFailed)
		{
			callback();
			return;
        }
        var playerBattlePhase = battle.PhaseController.PlayerPhase;
        if (index >= playerBattlePhase.CollectedLoot.Count)
        {
			ShowItems(0, callback);
			return;
		}
        GenericMessageWindow.Instance.ShowReceivedLoot(playerBattlePhase.CollectedLoot[index], null, null, null, () => {
			ShowLoot(index + 1, callback);
		}, false);
	}

    /// <summary>
    /// Does the same for collected items; the callback runs once the index passes the last item.
    /// </summary>
    void ShowItems(int index, Action callback)
    {
        var playerBattlePhase = battle.PhaseController.PlayerPhase;
        if (index >= playerBattlePhase.CollectedItems.Count)
        {
            callback();
            return;
        }
        GenericMessageWindow.Instance.ShowReceivedItem(playerBattlePhase.CollectedItems[index], null, null, null, () => {
            ShowItems(index + 1, callback);
        });
    }

    /// <summary>
    /// Every cop gets a card. Only cops whose recorded professionalism change is non-zero get the
    /// change shown and join reportCards, so only those cards animate.
    /// </summary>
    void AddCopCard(Employee cop)
    {
		var card = Instantiate(CopCardTemplate, CopListRoot, false);
		card.Initialize(cop);
		cards.Add(card);
		if (battle.PhaseController.PlayerPhase.ProfessionalismChanges.TryGetValue(cop.Id, out var professionalismChange))
		{
			if (professionalismChange.Change != 0)
			{
                card.InitializeProfessionalism(professionalismChange.Original, professionalismChange.Change);
                reportCards.Add(card);
			}
		}
    }

	void PlayProfessionalismAnimation()
	{
		foreach (var card in reportCards)
		{
			card.PlayProfessionalismAnimation();
		}
		// The sound and vibration depend on mission success, not on the sign of each cop's change.
		if (battle.MissionSuccessfull)
		{
            SoundEffectManager.PlaySound("UIProfessionalityUp", true, true);
            VibrationManager.PlayVibration(VibrationTypes.LightNotice);
        }
        else
        {
            SoundEffectManager.PlaySound("UIProfessionalityDown", true, true);
            VibrationManager.PlayVibration(VibrationTypes.HardNotice);
        }
    }
}
