/*
 * Shows the clue screen for a tactics level: informant cards, a copy of the level's clue map, and
 * either a Go button that loads the level or a Back button. Clicking a card for an unbought
 * informant opens the buy window, and a purchase records the clue, redraws the map and shows the
 * hint window. Bought informants open the hint window directly. The looping sound and the callback
 * are released in Go and OnClose.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TacticsClueScreen : BaseWindowSingleton<TacticsClueScreen>
{
	[SerializeField] private UITextLocalizer Title = null;
	[SerializeField] private UITextLocalizer Address = null;
	[SerializeField] private TacticsInformantCard[] Informants = null;
	[SerializeField] private UIGroupNavigation InformantsNavigation = null;
    [SerializeField] private Transform TacticalMapRoot = null;
	[SerializeField] private GameObject GoButton = null;
    [SerializeField] private GameObject BackButton = null;

    private TacticsData data = null;
    private TacticalMapWithClues map = null;
    private Action callback = null;
    private AudioSource tacticalMapSound;
    private List<TacticsInformantCard> activeCards = new List<TacticsInformantCard>();

    public void Show(TacticsData data, bool inMap, Action callback = null)
    {
        MusicManager.Instance.PauseMusic(2);

        this.data = data;
        this.callback = callback;

        Title.SetId(data.CrimeType);
        Address.SetId(data.LocationId + "_NAME");

        GoButton.SetActive(inMap);
        BackButton.SetActive(!inMap);

        activeCards.Clear();

        if (data.HasInformants)
        {
            // Cards use 1-based informant indexes (i + 1), while CluesBought is read 0-based.
            for (int i = 0; i < data.LootBargains.Length; ++i)
            {
                bool bought = GameManager.State.Tactics.CluesBought[i];
                // From the map every informant is offered; otherwise only bought ones are listed.
                if (bought || inMap)
                {
                    Informants[i].Initialize(data.Id, i + 1, bought, OnInformantSelected, OnInformantClicked);
                    activeCards.Add(Informants[i]);
                }
                else
                {
                    Informants[i].gameObject.SetActive(false);
                }
            }

            // An override of exactly three entries moves card i to sibling position
            // OverrideInformantOrder[i], which changes the order in the layout.
            if (data.OverrideInformantOrder != null && data.OverrideInformantOrder.Length == 3)
            {
                for (int i = 0; i < 3; ++i)
                {
                    Informants[i].transform.SetSiblingIndex(data.OverrideInformantOrder[i]);
                }
            }
        }
        else
        {
            for (int i = 0; i < 3; ++i)
                Informants[i].gameObject.SetActive(false);
        }

        // A map from an earlier Show is destroyed, so only one copy sits under the root.
        if (map != null)
        {
            Destroy(map.gameObject);
            map = null;
        }

        // A failure to load or set up the map is logged, and the screen still opens with map left
        // null.
        try
        {
            var m = TacticsDatabase.GetTacticalMapWithClues(data.Id);
            if (m != null)
            {
                map = Instantiate(m);
                map.transform.SetParent(TacticalMapRoot, false);
                map.transform.localScale = Vector3.one;
                map.Initialize(GameManager.State.Tactics);
            }
        }
        catch
        {
            Debug.LogError("Error loading tactics map");
        }

        Open();
    }

	public void Go()
	{
        if (tacticalMapSound != null)
        {
            SoundEffectManager.FadeOut(tacticalMapSound);
            tacticalMapSound = null;
        }

        // The level loads only after both the screen fade and the window close have finished.
        ScreenFade.FadeOut(() =>
		{
			Close(() =>
			{
                GameLevelManager.LoadLevel(data.Id, false, null);
			});
		});
	}

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    protected override void OnClose()
    {
        if (tacticalMapSound != null)
        {
            SoundEffectManager.FadeOut(tacticalMapSound);
            tacticalMapSound = null;
        }

        var c = callback;
        callback = null;

        if (c != null)
            c();
    }

    protected override void PlayOpenSound()
    {
        // Kept so Go or OnClose can fade out the looping sound.
        tacticalMapSound = SoundEffectManager.PlaySound("UITacticalMap", false, true);
        tacticalMapSound.loop = true;
    }

    private void OnInformantSelected(TacticsInformantCard card)
    {
        // The map is null when it did not load.
        if (map != null)
            map.SetBlinking(card.Index);
    }

    private void OnInformantClicked(TacticsInformantCard card)
    {
        if (!GameManager.State.Tactics.IsClueBought(card.Index))
        {
            TacticsClueBuyWindow.Instance.ShowTactics(data, card.Index, (bought) =>
            {
                if (bought)
                {
                    GameManager.State.Tactics.BuyClue(card.Index);
                    // Reinitializing with the updated state lets the map show the newly bought
                    // clue.
                    if (map != null)
                        map.Initialize(GameManager.State.Tactics);
                    card.SetBought(true);
                    TacticsClueWindow.Instance.ShowTactics(data.Id, card.Index, null);
                }
            });
        }
        else
        {
            TacticsClueWindow.Instance.ShowTactics(data.Id, card.Index, null);
        }
    }
}
