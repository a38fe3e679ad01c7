/*
 * A merchant button in a list. Initialize binds a merchant and its buy and sell callbacks, and
 * hides the button until the merchant is introduced. When the shop is closed, it fills the message
 * label and disables interaction. Buy and Sell fire at most one callback between enables, because
 * actionSelected is only reset in OnEnable.
 */
using System;
using System.Security.Policy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MerchantItem : UIListItem
{
    [SerializeField]
    private Animator Animator;

    public Merchant Merchant { get; private set; }

    [SerializeField]
    private Image Portrait;

    [SerializeField]
    private Image Background;

    [SerializeField]
    private TextMeshProUGUI FirstName;

    [SerializeField]
    private TextMeshProUGUI LastName;

    [SerializeField]
    private TextMeshProUGUI MessageText;

    private Action<Merchant> buyCallback;
    private Action<Merchant> sellCallback;

    private bool shopIsClosed;
    private bool actionSelected;

    public void Initialize(Merchant merchant, Action<Merchant> buyCallback, Action<Merchant> sellCallback)
    {
        Merchant = merchant;
        this.buyCallback = buyCallback;
        this.sellCallback = sellCallback;
        // An unintroduced merchant stays hidden until Enter activates the button and sets the
        // animation triggers.
        gameObject.SetActive(Merchant.Introduced);

        string message = string.Empty;
        // IsClosed also fills the label text through its out parameter.
        shopIsClosed = merchant.IsClosed(out message);
        MessageText.text = message;
        Interactable = !shopIsClosed;
        Portrait.sprite = merchant.ButtonPortrait;

        Background.sprite = merchant.ButtonBackground;

        if (!string.IsNullOrEmpty(merchant.Name))
        {
            // Splits at the first separator only. With a space separator, "Ann Marie Lee" gives
            // first name "Ann" and last name "Marie Lee". A name with no separator leaves the last
            // name empty.
            string[] splittedName = merchant.Name.Split(TextDatabase.GetNameSeperator(), 2);
            FirstName.text = splittedName[0];
            LastName.text = splittedName.Length > 1 ? splittedName[1] : string.Empty;
        }
    }

    public void Enter()
    {
        gameObject.SetActive(true);
        Animator.SetTrigger("Hide");
        Animator.SetTrigger("Enter");
    }

    public void Buy()
    {
        if (actionSelected)
        {
            return;
        }

        actionSelected = true;
        buyCallback(Merchant);
    }

    public void Sell()
    {
        if (actionSelected)
        {
            return;
        }

        actionSelected = true;
        sellCallback(Merchant);
    }

    private void OnEnable()
    {
        actionSelected = false;
    }

    public void SetInteractable(bool interactable)
    {
        // A closed shop stays non-interactable whatever the caller asks.
        if (!shopIsClosed)
        {
            Interactable = interactable;
        }
    }
}
