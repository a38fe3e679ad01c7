/*
 * Shows incoming calls on the map as a list of cards. Each Assignment gets a card instantiated
 * from the template for its type, placed at the top of ListRoot, tracked in a per-type list and
 * linked both ways with a new map pin. Calls that arrive while a full-screen window is open are
 * queued and added by Update once it closes. Update also toggles cards off when a dispatch window
 * opens and back on when it closes, hiding every type except the one being dispatched. About once
 * a second it rescales the cards so the active ones fit the list height, and it marks navigation
 * dirty when children or active cards change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CallList : SimpleFocusGroup {

    [SerializeField]
    private Transform ListRoot;
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private CallListItem CrimeItemTemplate;
    [SerializeField]
    private CallListItem CrimeItemFirstDayTemplate;
    [SerializeField]
    private CallListItem TacticsItemTemplate;
    [SerializeField]
    private CallListItem PlatinumSideQuestItemTemplate;
    [SerializeField]
    private CallListItem SilverSideQuestItemTemplate;
    [SerializeField]
    private CallListItem SideQuestItemTemplate;
    [SerializeField]
    private CallListItem InvestigationItemTemplate;
    [SerializeField]
    private CallListItem ArrestItemTemplate;
    [SerializeField]
    private CallListItem AssaultItemTemplate;
    [SerializeField]
    private CallListItem FriendItemTemplate;
    /// <summary>
    /// Animator parameter name hashed once for all instances.
    /// </summary>
    private static int IsVisibleHash = Animator.StringToHash("IsVisible");
    private bool isVisible;
    private float timeSinceUpdate;
    [SerializeField]
    private UIGroupNavigation Navigation;
    /// <summary>
    /// True while cards are toggled off for an open dispatch window; currentDispatch keeps that
    /// window so the same types can be toggled back after DispatchWindow.CurrentDispatch becomes
    /// null.
    /// </summary>
    private bool itemsHiden;
    private DispatchWindow currentDispatch;

    private bool CanAdd
    {
        get { return !WindowManager.IsFullScreenWindowOpened; }
    }

    public bool IsVisible
    {
        get { return isVisible; }
        // The animator is only told about real changes.
        set
        {
            if (value == isVisible)
            {
                return;
            }
            isVisible = value;
            Animator.SetBool(IsVisibleHash, value);
        }
    }



    /// <summary>
    /// Counts every child of ListRoot, including cards hidden by a dispatch window and cards still
    /// playing their exit animation before being destroyed.
    /// </summary>
    public int NumActiveCalls
    {
        get { return ListRoot.childCount; }
    }

    /// <summary>
    /// Compared each frame to detect cards added or destroyed, which changes what navigation can
    /// reach.
    /// </summary>
    private int previousChildCount;

    /// <summary>
    /// Calls received while a full-screen window was open, added in arrival order once CanAdd
    /// becomes true.
    /// </summary>
    private List<Assignment> assignmentsToAdd = new List<Assignment>();

    /// <summary>
    /// Per-type card lists used only for toggling; destroyed cards stay in them until
    /// ShowHideCallItems prunes them.
    /// </summary>
    private List<CallListItem> CrimeItemList = new List<CallListItem>();
    private List<CallListItem> TacticsItemList = new List<CallListItem>();
    private List<CallListItem> PlatinumSideQuestItemList = new List<CallListItem>();
    private List<CallListItem> SideQuestItemList = new List<CallListItem>();
    private List<CallListItem> InvestigationItemList = new List<CallListItem>();
    private List<CallListItem> ArrestItemList = new List<CallListItem>();
    private List<CallListItem> AssaultItemList = new List<CallListItem>();
    private List<CallListItem> FriendItemList= new List<CallListItem>();

    public void AddNewItem(Assignment call)
    {
        if (CanAdd)
        {
            AddNewItemInternal(call);
        }
        else
        {
            assignmentsToAdd.Add(call);
        }
    }

    private void Update()
    {
        if(previousChildCount != ListRoot.childCount)
        {
            Navigation.SetDirty(UIGroupNavigation.Cause.VisibilityChanged);
            previousChildCount = ListRoot.childCount;
        }

        // While the most recently closed window is still animating its close, the rest of Update
        // waits, including restoring hidden cards and adding queued calls.
        if(WindowManager.LastWindowClosing != null && WindowManager.LastWindowClosing.Closing)
        {
            return;
        }

        // ShowHide flips state, so the hide and restore passes must use the same window to flip
        // the same types back; this is why currentDispatch is kept past the dispatch window's
        // closing.
        if (DispatchWindow.CurrentDispatch != null && !itemsHiden)
        {
            itemsHiden = true;
            currentDispatch = DispatchWindow.CurrentDispatch;
            ShowHideCallItems(currentDispatch);
        }

        if (DispatchWindow.CurrentDispatch == null && itemsHiden)
        {
            itemsHiden = false;
            ShowHideCallItems(currentDispatch);
            currentDispatch = null;
        }

        if (!CanAdd)
        {
            return;
        }
        // Queued calls are flushed only on a frame with no full-screen window open.
        foreach (Assignment call in assignmentsToAdd)
        {
            AddNewItemInternal(call);
        }
        assignmentsToAdd.Clear();
        // The timer only advances on frames that get this far, so resizing is skipped entirely
        // while a full-screen window is open.
        timeSinceUpdate += Time.deltaTime;
        if (timeSinceUpdate < 1.0f)
        {
            return;
        }
        timeSinceUpdate = 0;
        UpdateCardSizes();
    }

    /// <summary>
    /// Toggles every card whose type does not match the window. For the matching type, the loop
    /// breaks on its first card, so those cards keep their state. With a CrimeDispatchWindow, for
    /// example, crime cards stay visible and every other list is flipped.
    /// </summary>
    private void ShowHideCallItems(DispatchWindow window)
    {
        // Destroyed cards compare equal to null under Unity's overloaded ==, so they are dropped
        // before anything calls ShowHide on them.
        CrimeItemList.RemoveAll((CallListItem item) => item == null);
        TacticsItemList.RemoveAll((CallListItem item) => item == null);
        PlatinumSideQuestItemList.RemoveAll((CallListItem item) => item == null);
        SideQuestItemList.RemoveAll((CallListItem item) => item == null);
        InvestigationItemList.RemoveAll((CallListItem item) => item == null);
        ArrestItemList.RemoveAll((CallListItem item) => item == null);
        AssaultItemList.RemoveAll((CallListItem item) => item == null);
        FriendItemList.RemoveAll((CallListItem item) => item == null);
        // Null for any other window type; IsPlatinum is only read after the type test has
        // succeeded.
        SideQuestDispatchWindow sideQuestWindow = window as SideQuestDispatchWindow;

        foreach (CallListItem item in CrimeItemList)
        {
            if (window is CrimeDispatchWindow) { break; }
            item.ShowHide();
        }
        foreach(CallListItem item in TacticsItemList)
        {
            if(window is TacticsDispatchWindow) { break; }
            item.ShowHide();
        }
        foreach (CallListItem item in PlatinumSideQuestItemList)
        {
            // Platinum and regular side quests share SideQuestDispatchWindow, and IsPlatinum
            // decides which of the two lists stays visible.
            if ((window is SideQuestDispatchWindow) && sideQuestWindow.IsPlatinum) { break; }
            item.ShowHide();
        }
        foreach (CallListItem item in SideQuestItemList)
        {
            if ((window is SideQuestDispatchWindow) && !sideQuestWindow.IsPlatinum) { break; }
            item.ShowHide();
        }
        foreach (CallListItem item in InvestigationItemList)
        {
            if (window is InvestigationDispatchWindow) { break; }
            item.ShowHide();
        }
        foreach (CallListItem item in ArrestItemList)
        {
            if (window is ArrestDispatchWindow) { break; }
            item.ShowHide();
        }
        foreach (CallListItem item in AssaultItemList)
        {
            if (window is AssaultObjectiveDispatchWindow) { break; }
            item.ShowHide();
        }
        foreach (CallListItem item in FriendItemList)
        {
            // Friend and cure-alcoholism calls share one list, so either window keeps those cards
            // visible.
            if (window is FriendDispatchWindow || window is CureAlcoholismDispatchWindow) { break; }
            item.ShowHide();
        }

        // Hidden cards are no longer interactable, so sizes and navigation are recomputed for the
        // remaining active cards.
        UpdateCardSizes();
        Navigation.SetDirty(UIGroupNavigation.Cause.ActiveChanged);
    }


    /// <summary>
    /// Picks a template by call type in this order; DayZeroAssignment shares the crime list, and
    /// crimes on day 1 use the first-day template. PlatinumSideQuest is tested before SideQuest, so
    /// if it is a subtype it still gets its own template.
    /// </summary>
    private void AddNewItemInternal(Assignment call)
    {
        CallListItem item = null;
        if(call is Crime || call is DayZeroAssignment)
        {
            if (GameManager.State.Day == 1)
            {
                item = Instantiate(CrimeItemFirstDayTemplate);
            }
            else
            {
                item = Instantiate(CrimeItemTemplate);
            }
            CrimeItemList.Add(item);
        }
        else if(call is TacticsAssignment || call is GangTacticsArrest)
        {
            item = Instantiate(TacticsItemTemplate);
            TacticsItemList.Add(item);
        }
        else if(call is PlatinumSideQuest)
        {
            item = Instantiate(PlatinumSideQuestItemTemplate);
            PlatinumSideQuestItemList.Add(item);
        }
        else if(call is SideQuest)
        {
            if ((call as SideQuest).IsSilver)
            {
                item = Instantiate(SilverSideQuestItemTemplate);
            }
            else
            {
                item = Instantiate(SideQuestItemTemplate);
            }
            SideQuestItemList.Add(item);
        }
        else if (call is InvestigationAssignment)
        {
            item = Instantiate(InvestigationItemTemplate);
            InvestigationItemList.Add(item);
        }
        else if (call is InvestigationArrest)
        {
            item = Instantiate(ArrestItemTemplate);
            ArrestItemList.Add(item);
        }
        else if (call is FriendAssignment || call is CureAlcoholismAssignment)
        {
            item = Instantiate(FriendItemTemplate);
            FriendItemList.Add(item);
        }
        else if (call is AssaultObjectiveAssignment)
        {
            item = Instantiate(AssaultItemTemplate);
            AssaultItemList.Add(item);
        }
        else
        {
            // Unknown types throw before any card is parented, pinned or resized.
            throw new System.Exception("Unsupported call type: " + call);
        }
        item.transform.SetParent(ListRoot, false);
        // The newest call is shown at the top.
        item.transform.SetAsFirstSibling();
        item.Initialize(call);
        // The pin and the card reference each other; the card forwards selection to its pin.
        MapPin pin = Map.AddNewCallPin(call);
        pin.SetCallListItem(item);
        item.SetPin(pin);
        UpdateCardSizes();
    }

    /// <summary>
    /// Counts interactable cards, treats each as 140 units tall, and shrinks them only when they
    /// overflow. Example: height 560 with 5 active cards gives a total of 700, an excess of 140, an
    /// overlap of 28 per card, and a scale of (560-28)/700 = 0.76. With 3 cards the scale is
    /// 560/420, clamped to 1. With no active cards the float division gives infinity, which clamps
    /// to 1.
    /// </summary>
    private void UpdateCardSizes()
    {
        int numActiveItems = 0;
        for (int i = 0; i < ListRoot.childCount; i++)
        {
            // Every child of ListRoot is expected to carry a Button; hidden cards have
            // interactable off and are not counted.
            Button childButton = ListRoot.GetChild(i).GetComponent<Button>();

            if (childButton.interactable)
            {
                numActiveItems++;
            }
        }
        float layoutHeight = ListRoot.GetComponent<RectTransform>().rect.height;
        float totalCardsHeight = 140 * numActiveItems;
        float overlayElementSize = ((totalCardsHeight - layoutHeight) > 0) ? ((totalCardsHeight - layoutHeight) / numActiveItems) : 0;
        float listElementSize = Mathf.Clamp((layoutHeight - overlayElementSize) / totalCardsHeight, 0f, 1f);
        for(int i = 0; i < ListRoot.childCount; i++)
        {
            // The scale is applied to every child, hidden ones included, and each child must have
            // a MapListItem.
            MapListItem listItem = ListRoot.GetChild(i).GetComponent<MapListItem>();
            listItem.SetListElementSize(listElementSize);
        }

    }
}
