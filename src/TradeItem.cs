/*
 * Base card for buying or selling one loot id or one item. It shows an image, title, count and
 * price, and its Animator plays the visibility changes and a confirmation message. Initialize
 * picks the loot path or the item path, and subclasses check whether lootId is null to choose
 * between them. After a trade, MessageCoroutine lowers the count, plays the message, hides the
 * card if the count reaches zero and then calls the page's callback.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeItem : UIListItem {
    [SerializeField]
    private Image Image;

    [SerializeField]
    protected TextMeshProUGUI Title;

    [SerializeField]
    private TextMeshProUGUI CountText;

    [SerializeField]
    private TextMeshProUGUI CountTextOld;

    [SerializeField]
    private Animator Animator;

    [SerializeField]
    private TextMeshProUGUI PriceText;

    [SerializeField]
    private TradeControl Controls;

    private static int IsVisibleHash = Animator.StringToHash("IsVisible");

    private static int ShowMessageHash = Animator.StringToHash("ShowMessage");

    protected string lootId;

    protected TacticsItems item;

    private int count;

    private int price;

    private bool isVisible = true;

    /// <summary>
    /// True while MessageCoroutine runs; it blocks further trades and stops the controls from
    /// opening on this card.
    /// </summary>
    protected bool showingMessage;

    public bool IsVisible {
        get {
            return isVisible;
        }
        set {
            if (isVisible != value) {
                isVisible = value;
                Animator.SetBool(IsVisibleHash, value);
            }
        }
    }

    public void Initialize(string lootId, int count) {
        Count = count;
        this.lootId = lootId;
        item = TacticsItems.None;
        Image.sprite = LootDatabase.GetImage(lootId);
        Title.text = TextDatabase.Localize(lootId + "_NAME");
        Interactable = true;
        IsVisible = true;
    }

    public void Initialize(TacticsItems item, int count) {
        Count = count;
        this.item = item;
        lootId = null;
        Image.sprite = item.GetBigImage();
        Title.text = item.GetName();
        Interactable = true;
        IsVisible = true;
    }

    public void ShowControls() {
        if (IsVisible && !showingMessage && count != 0) {
            Controls.ShowControls();
        }
    }

    protected int Count {
        get {
            return count;
        }
        // Copies the previous value into CountTextOld before changing it, so both the old and the
        // new number are on screen.
        set {
            if (CountTextOld != null) {
                CountTextOld.text = count.ToString();
            }
            count = value;
            CountText.text = count.ToString();
        }
    }

    public int Price {
        get {
            return price;
        }
        set {
            price = value;
            // A zero price marks goods the merchant won't trade: the title is replaced, the price
            // text is blanked and the card becomes non-interactable.
            if (price == 0) {
                Title.text = TextDatabase.Localize("MerchantNotInterested");
                PriceText.text = string.Empty;
            } else {
                PriceText.text = GameUtilities.FormatMoney(price);
            }
            Interactable = price > 0;
        }
    }

    public void ShowNoEnoughMoneyMessage() {
        Title.text = TextDatabase.Localize("NotEnoughMoney");
    }

    protected IEnumerator MessageCoroutine(System.Action<TradeItem> callback) {
        showingMessage = true;
        Count--;
        Animator.SetTrigger(ShowMessageHash);
        yield return new WaitForSeconds(0.5f);
        if (Count == 0) {
            IsVisible = false;
        }
        callback(this);
        showingMessage = false;
    }

    private void Rest() {
        Animator = GetComponent<Animator>();
        Controls = GetComponent<TradeControl>();
    }

    /// <summary>
    /// Sets the backing field directly, without going through the Animator, so a pooled card comes
    /// back flagged as visible.
    /// </summary>
    private void OnDisable() {
        isVisible = true;
    }
}
