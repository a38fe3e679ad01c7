/*
 * A window listing an assault entry's informant cards, where the player buys intel per informant
 * and sends a cop to wiretap the entry. Show stores the callbacks, opens the window and sets up
 * every card. Card clicks go through the buy and clue windows. The wiretap path closes this
 * window, runs a message or dispatch window, then reopens it through Show. The open and close
 * callbacks are each consumed once. A flag holds back the close callback while the window is
 * closed only to step through the wiretap flow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AssaultIntelWindow : BaseWindowSingleton<AssaultIntelWindow>
{
    [SerializeField] AssaultInformantCard[] Cards;
    [SerializeField] Button WiretapButton;
    [SerializeField] GameObject SendText;
    [SerializeField] GameObject SentText;
    [SerializeField] GameObject Content;
    
    AssaultEntry entry;

    Action closeCallback;
    Action openCallback;

    bool tacticsMode;

    bool dontCallCloseCallback;

    public void Show(AssaultEntry entry, bool tacticsMode, Action openCallback, Action closeCallback)
    {
        // Reset because ShowWiretap sets it; a normal close after reopening must reach the close
        // callback again.
        dontCallCloseCallback = false;

        this.tacticsMode = tacticsMode;

        this.closeCallback = closeCallback;
        this.openCallback = openCallback;

        Open();

        this.entry = entry;

        for (int i = 0; i < Cards.Length; ++i)
        {
            // Card i shows informant i + 1, with its bought state taken from IntelUnlocked[i].
            Cards[i].Initialize(entry.Id, i + 1, entry.IntelUnlocked[i], entry.WiretapCompleted, OnCardClick);
        }

        UpdateWiretapButton();
    }

    public void ShowWiretap()
    {
        // This close only steps into the wiretap flow, so the caller's close callback is kept for
        // the reopened window.
        dontCallCloseCallback = true;

        Close(() => 
        {
            // A wiretap can only be sent after the shift ends, and only one per assault at a time.
            // Either warning message reopens the window unchanged.
            if (GameManager.State.ShiftFinished == false)
            {
                SimpleMessageWindow.Instance.Show(TextDatabase.Localize("Wiretap"), string.Empty, TextDatabase.Localize("WiretapDayMessage"), () =>
                {
                    // Reopening passes null as the open callback, so the original one does not
                    // fire a second time.
                    Show(entry, tacticsMode, null, closeCallback);
                });
            }
            else if (entry.Assault.UsingWiretap == true)
            {
                SimpleMessageWindow.Instance.Show(TextDatabase.Localize("Wiretap"), string.Empty, TextDatabase.Localize("WiretapMoreThanOneWarning"), () =>
                {
                    Show(entry, tacticsMode, null, closeCallback);
                });
            }
            else
            {
                AssaultWiretapDispatchWindow.Instance.Show(entry, (cop) =>
                {
                    // A null cop leaves the entry's wiretap cop as it was.
                    if (cop != null)
                    {
                        entry.WiretapCopId = cop.Id;
                    }

                    Show(entry, tacticsMode, null, closeCallback); 
                });
            }
        });
    }

    protected override void OnOpen()
    {
        if (openCallback != null)
        {
            // The callback is cleared before it is called, so it runs at most once even if it
            // reopens the window.
            Action tmp = openCallback;
            openCallback = null;
            tmp();
        }
    }

    protected override void OnClose()
    {
        if (dontCallCloseCallback == false)
        {
            Action tmp = closeCallback;
            closeCallback = null;
            if (tmp != null) tmp();
        }
    }

    void OnCardClick(AssaultInformantCard card)
    {
        // Card indices are 1-based, hence the minus one.
        if (entry.IntelUnlocked[card.Index - 1] == false)
        {
            TacticsClueBuyWindow.Instance.ShowAssault(entry.Data, card.Index, (bought) =>
            {
                if (bought == true)
                {
                    // After buying, the clue is shown. Only when that window closes is the card
                    // redrawn as bought and the wiretap button refreshed, since reaching three
                    // intel disables wiretapping.
                    entry.BuyIntel(card.Index);

                    TacticsClueWindow.Instance.ShowAssault(entry, card.Index, () =>
                    {
                        card.Initialize(entry.Id, card.Index, true, entry.WiretapCompleted, OnCardClick);
                        UpdateWiretapButton();
                    });
                }
            });
        }
        else
        {
            TacticsClueWindow.Instance.ShowAssault(entry, card.Index, null);
        }
    }

    void UpdateWiretapButton()
    {
        RectTransform rT = Content.GetComponent<RectTransform>();

        if (GameManager.State.Assaults.WiretapUnlocked == false || tacticsMode == true)
        {
            WiretapButton.gameObject.SetActive(false);
            // Without the wiretap button, the content panel is narrowed to 680 from the 955 it
            // uses when the button is shown.
            rT.sizeDelta = new Vector2(680, rT.sizeDelta.y);
        }
        else
        {
            WiretapButton.gameObject.SetActive(true);
            rT.sizeDelta = new Vector2(955, rT.sizeDelta.y);

            // The send text shows before any wiretap, the sent text shows while one runs, and
            // neither shows once it is complete.
            SendText.SetActive(!entry.IsWiretapping && !entry.WiretapCompleted);
            SentText.SetActive(entry.IsWiretapping && !entry.WiretapCompleted);

            // The button is live only when no wiretap is running or done and fewer than three
            // intel have been bought.
            WiretapButton.interactable = !entry.IsWiretapping && !entry.WiretapCompleted && entry.NumIntel < 3 && GameManager.State.Assaults.WiretapUnlocked;
        }
    }
}
