/*
 * Runs the dispatch panel, where resource cards are dropped into slots to staff an assignment and
 * then sent. Show and ChangeAssignment fill the header from the assignment. Each slot's
 * card-changed event rebuilds the resources list and re-evaluates the send button. Send must pass
 * the character rules in CopsWithCharacterHaveProblems and the ShouldBeSent hook; it then marks
 * Sent and closes, and Close hands the resources to Assignment.SendOfficers. OnClose returns the
 * cards to MapCardList and clears Assignment, and CurrentDispatch points at the window from Open
 * until OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DispatchWindow : BaseWindow
{
    [Space(20)]
    [SerializeField]
    private Image Image;
    [SerializeField]
    private TextMeshProUGUI Title;
    [SerializeField]
    private TextMeshProUGUI Address;
    [SerializeField]
    private TextMeshProUGUI Description;
    [SerializeField]
    private Button SendButton;
    [SerializeField]
    private Button CloseButton;
    [Space(20)]
    [SerializeField]
    protected ResourceSlot[] Slots;
    [SerializeField]
    private GameObject RemoveHint;

    public Assignment Assignment { get; private set; }
    public bool Sent { get; private set; }

    /// <summary>
    /// Returns the list field itself, which ExtractResources rebuilds in place.
    /// </summary>
    public List<Resource> Resources => resources;
    /// <summary>
    /// Subclasses return false to keep the send button disabled whatever the slots hold.
    /// </summary>
    protected virtual bool CanSend => true;

    public static DispatchWindow CurrentDispatch { get; private set; }

    /// <summary>
    /// Rebuilt from enabled slots on every card change; Send's checks and SendResources both read
    /// it.
    /// </summary>
    private List<Resource> resources = new List<Resource>();
    /// <summary>
    /// Set by Show; it hides the close button and lets OnOpen bring a loyal cop onto the shift.
    /// </summary>
    private bool forced;
    /// <summary>
    /// Blocks re-entry into Send; it is cleared when a check fails and in OnClose.
    /// </summary>
    private bool sending;

    /// <summary>
    /// Compared with Assignment.Location.Id in the ScaredButAbove rule of
    /// CopsWithCharacterHaveProblems.
    /// </summary>
    List<string> dirtyLocationIds = new List<string>() 
    { "LOCATION0001"
    , "LOCATION0003"
    , "LOCATION0011"
    , "LOCATION0012"
    , "LOCATION0013"
    , "LOCATION0029"
    , "LOCATION0016"
    , "LOCATION0055"
    , "LOCATION0032"
    , "LOCATION0022" };

    public void Show(Assignment assignment, bool forced = false)
    {
        // When the window is already open, only the assignment is swapped and the old cards are
        // returned. forced and Sent keep their values, and the same assignment changes nothing.
        if (IsOpen)
        {
            if (this.Assignment != assignment)
            {
                ChangeAssignment(assignment);
            }
            return;
        }

        this.forced = forced;
        if (CloseButton != null)
        {
            CloseButton.gameObject.SetActive(!forced);
        }
        EnableRemoveHint();
        this.Assignment = assignment;
        // Reset so that a reopened window does not dispatch on Close without a new Send.
        Sent = false;
        Open();
        Initialize();
    }

    public void ChangeAssignment(Assignment assignment)
    {
        // The old assignment's cards go back to the card list before the header is rebuilt for the
        // new one.
        PutBackAllCards();
        this.Assignment = assignment;
        Initialize();
    }

    public bool AddResource(ResourceCard card)
    {
        // Returns false when no empty slot accepts the card. CanAcceptCard can still be true in
        // that case, because it ignores whether a slot is occupied.
        for (int i = 0; i < Slots.Length; i++)
        {
            var slot = Slots[i];
            if (slot.CanAccept(card) && slot.Card == null)
            {
                slot.PutCard(card);
                card.Deselect();
                EnableRemoveHint();
                return true;
            }
        }
        return false;
    }

    public void RemoveResource(ResourceCard card)
    {
        // Only the first slot holding this card is cleared. A card that is in no slot changes
        // nothing except the hint refresh.
        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].Card == card)
            {
                MapCardList.Instance.PutBack(Slots[i].ClearCard());
                break;
            }
        }
        EnableRemoveHint();
    }

    public void RemoveLastCard()
    {
        for (int i = Slots.Length - 1; i >= 0; i--)
        {
            if (Slots[i].Card != null)
            {
                RemoveResource(Slots[i].Card);
                break;
            }
        }
    }

    private void EnableRemoveHint()
    {
        if (RemoveHint != null)
        {
            // The hint needs at least one resource and is never shown on day 0.
            RemoveHint.SetActive(Resources.Count > 0 && GameManager.State.Day != 0);
        }
    }

    public bool CanAcceptCard(ResourceCard card)
    {
        // Employees reserved for an assault are refused outright. Any other card passes if some
        // slot accepts it, even a slot that is already filled.
        if (card.Resource is Employee employee && employee.IsReservedForAssult)
        {
            return false;
        }

        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].CanAccept(card))
            {
                return true;
            }
        }
        return false;
    }

    public override void Open()
    {
        // Set before base.Open so that CurrentDispatch is already valid while the window opens.
        CurrentDispatch = this;
        base.Open();
    }

    public override void Close()
    {
        // Dispatches before the base close, while Assignment is still set; OnClose is where
        // Assignment is cleared.
        SendResources();
        base.Close();
    }

    public void Send()
    {
        // After a successful send, sending stays true until OnClose, so repeated calls before the
        // window closes are ignored.
        if (sending)
        {
            return;
        }
        sending = true;

        // A true result means a character message was already shown. The send is cancelled and the
        // guard reset, so the player can change the cards and try again.
        if (CopsWithCharacterHaveProblems())
        {
            sending = false;
            return;
        }

        if (!ShouldBeSent())
        {
            sending = false;
            return;
        }

        Sent = true;
        // Sent must be true before Close, because SendResources only dispatches when it is set.
        Animator.SetBool("Sent", true);
        Close();
        MapSoundManager.OnCopsDeparted();
    }

    public void PutBackAllCards()
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].Card != null)
            {
                MapCardList.Instance.PutBack(Slots[i].ClearCard());
            }
        }
        // Reactivation of the card list is scheduled half a second later, and only once the window
        // is completely open.
        if (CompletelyOpen)
        {
            this.InvokeAction(ActivateCardList, .5f);
        }
    }

    /// <summary>
    /// Lets subclasses veto the send after the character checks pass.
    /// </summary>
    protected virtual bool ShouldBeSent()
    {
        return true;
    }
    /// <summary>
    /// Applies character-preset rules in a fixed order to the Officer resources, each cast to
    /// Employee. The first rule that matches shows a message through EmployeeMessageWindow and
    /// returns true, so later rules never run. Returns false when no rule matches.
    /// </summary>
    private bool CopsWithCharacterHaveProblems()
    {
        // Rule 1 matches a Chen officer together with any female officer. A female Chen on her own
        // also sets girl, so she matches by herself.
        var girl = false;
        var employee = new List<Employee>();

        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            if ((res as Employee).CharacterPreset == CharacterPreset.Chen)
            {
                employee.Add(res as Employee);
            }
            if ((res as Employee).Gender == GenderTypes.Female)
            {
                girl = true;
            }
        }

        if (employee.Count > 0 && girl)
        {
            EmployeeMessageWindow.Instance.Show(employee, null, true);
            return true;
        }


        //CHECK LATE FOR TRAINING
        employee.Clear();
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            if ((res as Employee).CharacterPreset == CharacterPreset.Brea)
            {
                employee.Add(res as Employee);
            }

        }
        // Rule 2 matches any Brea officer when the in-game hour is 17 or later.
        if (employee.Count > 0)
        {
            if (GameManager.State.TimeOfDay.Hour >= 17)
            {
                EmployeeMessageWindow.Instance.Show(employee, null, true);
                return true;
            }
        }

        //CHECK FOR DIRTY WORK

        bool isDirtyWord = false;
        employee.Clear();
        // Rule 3 matches a ScaredButAbove officer when the location is in dirtyLocationIds. The
        // location test sits inside the officer loop, so it only counts when at least one officer
        // is present.
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            if ((res as Employee).CharacterPreset == CharacterPreset.ScaredButAbove)
            {
                employee.Add(res as Employee);
            }

            if (dirtyLocationIds.Contains(Assignment.Location.Id))
            {
                isDirtyWord = true;
            }
        }

        if (employee.Count > 0 && isDirtyWord)
        {
            EmployeeMessageWindow.Instance.Show(employee, null, true);
            return true;
        }
    


        //Check for overScheduling
        employee.Clear();
        // Rule 4 matches a Cindy officer who already has at least one assignment today.
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            var cop = res as Employee;
            if (cop.CharacterPreset == CharacterPreset.Cindy && cop.AssignmentsToday > 0)
            {
                employee.Add(res as Employee);
            }
        }

        if (employee.Count > 0)
        {
            EmployeeMessageWindow.Instance.Show(employee, null, true);
            return true;
        }
        //CHECK FOR LOYAL
        bool isDisloyal = false;
        bool isInternal = false;
        employee.Clear();
        // Rule 5 collects Malcolm officers and skips them, so isDisloyal and isInternal come only
        // from the other officers. A TacticsAssignment with Malcolm alone therefore does not
        // match.
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            if ((res as Employee).CharacterPreset == CharacterPreset.Malcolm)
            {
                employee.Add(res as Employee);
                continue;
            }

            if (!(res as Employee).Stats.IsLoyal)
            {
                isDisloyal = true;
            }
            if (this.Assignment is TacticsAssignment)
            {
                isInternal = true;
            }
        }

        if (employee.Count > 0 && isDisloyal)
        {
            // The message comes from the first Malcolm collected, and the disloyal case is tested
            // before the internal one.
            string state = employee[0].CharacterPresetMessage((int)MalcolmMessages.NotLoyal, null);
            EmployeeMessageWindow.Instance.Show(employee, state, true);
            return true;
        }

        if (employee.Count > 0 && isInternal)
        {
            string state = employee[0].CharacterPresetMessage((int)MalcolmMessages.InternalAssult, null);
            EmployeeMessageWindow.Instance.Show(employee, state, true);
            return true;
        }

        Employee goodCopy = null;
        Employee badCop = null;
        // Rule 6 matches a Strauss officer with CopStinks set, sent together with the officer
        // whose Id equals CopRefusesToGoWithSinkingId. The message is shown for badCop and carries
        // the Strauss officer's name.
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            var copStinks = res as Employee;
            if (copStinks.CharacterPreset == CharacterPreset.Strauss && copStinks.Stats.CopStinks)
            {
                goodCopy = copStinks;
            }
            if (copStinks.Id == GameManager.State.Employees.CopRefusesToGoWithSinkingId)
            {
                badCop = copStinks;
            }
        }
        if (goodCopy != null && badCop != null)
        {
            string state = goodCopy.CharacterPresetMessage((int)StraussMessages.CopStinksDialog, goodCopy.FullName);
            EmployeeMessageWindow.Instance.Show(badCop, state, true);
            return true;
        }

        //Francisco Isabel
        Employee isabel = null;
        Employee francisco = null;
        var service = this.Assignment as FriendAssignment;
        int professionalismOfIsabel = 0;
        // Rule 7 starts from the first Isabel officer found and uses her Professionalism as the
        // threshold.
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            var peson = res as Employee;
            if (peson.CharacterPreset == CharacterPreset.Isabel)
            {
                isabel = peson;
                professionalismOfIsabel = isabel.Stats.Professionalism;
                break;
            }
        }
        // Each male below the current threshold lowers it, so francisco ends as the lowest-scoring
        // male. Example: with Isabel at 5, males at 4 then 3 set it to 4, then 3; in the order 3
        // then 4 it stays at 3. With no Isabel the threshold stays 0.
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            var peson = res as Employee;
            if (peson.Gender == GenderTypes.Male && peson.Stats.Professionalism < professionalismOfIsabel)
            {
                francisco = peson;
                professionalismOfIsabel = francisco.Stats.Professionalism;
            }
        }

        // Applies only when the assignment is not a FriendAssignment.
        if (service == null && isabel != null && francisco != null)
        {
            string state = isabel.CharacterPresetMessage((int)IsabelMessages.FranciscoCrime, francisco.FullName);
            EmployeeMessageWindow.Instance.Show(isabel, state, true);
            return true;
        }

        // Rule 8 matches Isabel together with any male officer on the friend service with Id
        // FRIEND0003.
        bool hasMale = false;
        foreach (var res in this.resources)
        {
            if (res.Type != ResourceTypes.Officer)
            {
                continue;
            }
            if ((res as Employee).Gender == GenderTypes.Male)
            {
                hasMale = true;
                break;
            }
        }
        if (isabel != null && hasMale && service != null && service.Id == "FRIEND0003")
        {
            string state = isabel.CharacterPresetMessage((int)IsabelMessages.MalesOnFriendService, null);
            EmployeeMessageWindow.Instance.Show(isabel, state, true);
            return true;
        }

        return false;
    }

    public void ActivateCardList() {

    }
    public void DeactivateCardList()
    {

    }

    private void Initialize()
    {
        OnInitialize(Assignment);

        // Disabled until a card change lets OnCardsChangedInternal re-evaluate the slots.
        SendButton.interactable = false;
        // A verticalNormalizedPosition of 1 scrolls every child list back to the top.
        var scrollRects = GetComponentsInChildren<ScrollRect>();
        foreach (var rect in scrollRects)
        {
            rect.verticalNormalizedPosition = 1;
        }

        // On day 0 the close button is hidden even when the dispatch is not forced.
        if (GameManager.State.Day == 0)
        {
            CloseButton.gameObject.SetActive(false);
        }

        SetImage();
        if (Title != null)
        {
            Title.text = Assignment.Title;
        }
        if (Address != null)
        {
            Address.text = Assignment.Location.Name;
        }
        if (Description != null)
        {
            Description.text = Assignment.Description;
        }
    }

    private void SetImage()
    {
        Image.gameObject.SetActive(true);
        // Falls back to the location's image when the assignment has none.
        if (Assignment.Image != null)
        {
            Image.sprite = Assignment.Image;
        }
        else
        {
            Image.sprite = Assignment.Location.Image;
        }
    }

    /// <summary>
    /// Subclass hook, called at the start of Initialize with the new assignment.
    /// </summary>
    protected virtual void OnInitialize(Assignment assignment)
    {

    }

    protected override void Awake()
    {
        base.Awake();
        // Every slot's card change goes through OnCardsChangedInternal, which keeps resources and
        // the send button in step.
        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i].OnCardChanged += OnCardsChangedInternal;
        }
    }

    protected virtual void OnCardsChanged()
    {

    }

    protected override void Update()
    {
        base.Update();
        if (Assignment == null)
        {
            return;
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        if (WindowManager.TopMostWindow == this)
        {
            ActivateCardList();
        }

        // For a forced dispatch with no loyal employee on the current shift, the first employee
        // who is alive, uninjured, not fired and loyal is brought to work. If no one qualifies,
        // nothing happens.
        if (forced)
        {
            var list = GameManager.State.Employees.CurrentShift.FindAll(e => e.Stats.IsLoyal);
            if (list.Count == 0)
            {
                var cop = GameManager.State.Employees.Employees.Find(e => !e.IsDead && !e.Injured && !e.IsFired && e.Stats.IsLoyal);
                if (cop != null)
                {
                    GameManager.State.Employees.ForceBringCopToWork(cop);
                }
            }
        }
    }

    protected override void OnClose()
    {
        // Cleared before the Assignment check, so they reset even when no assignment was set.
        CurrentDispatch = null;
        sending = false;
        if (Assignment == null)
        {
            return;
        }
        PutBackAllCards();
        Assignment = null;
    }

    private void OnCardsChangedInternal()
    {
        // resources is rebuilt before the subclass hook, so OnCardsChanged sees the current cards.
        ExtractResources();
        OnCardsChanged();
        if (!CanSend)
        {
            SendButton.interactable = false;
            return;
        }
        // Send is enabled only if every enabled, active mandatory slot has a card and at least one
        // active officer slot is filled. An empty mandatory slot stops the scan with allComplete
        // false, so the button stays off whatever else is filled.
        bool allComplete = true;
        bool canComplete = false;
        for (int i = 0; i < Slots.Length; i++)
        {
            if (!Slots[i].IsSlotEnabled || !Slots[i].gameObject.activeSelf)
            {
                continue;
            }
            if (Slots[i].IsMandatory && Slots[i].Card == null)
            {
                allComplete = false;
                break;
            }
            if (Slots[i].SlotType == ResourceTypes.Officer && Slots[i].Card != null)
            {
                canComplete = true;
            }
        }
        SendButton.interactable = allComplete && canComplete;
    }

    private void ExtractResources()
    {
        resources.Clear();
        for (int i = 0; i < Slots.Length; i++)
        {
            // Disabled slots are skipped, but unlike in the send check, slots whose object is
            // inactive are not.
            if (!Slots[i].IsSlotEnabled)
            {
                continue;
            }
            if (Slots[i].Card != null)
            {
                resources.Add(Slots[i].Card.Resource);
            }
        }
    }

    private void SendResources()
    {
        // Only dispatches after a successful Send; closing any other way sends nothing.
        if (Sent)
        {
            Assignment.SendOfficers(resources);
        }
    }
    private ResourceSlot GetFirstSlot(ResourceTypes type)
    {
        for (int i = 0; i < Slots.Length; i++)
        {
            if (Slots[i].SlotType == type)
            {
                return Slots[i];
            }
        }
        return null;
    }
}
