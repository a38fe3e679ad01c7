/*
 * Shows a detail window for one employee and lets the player page to neighbors. Show stores the
 * employee, opens the window, fills the primary panel and builds the paging list. Every panel
 * field has a Next twin: Previous and Next fill that twin with the neighboring employee and
 * trigger an animator slide. Paging is therefore accepted only while the animator rests in
 * WindowVisible. The list is rebuilt before every step, and Update sets the arrow buttons from the
 * current position each frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeInfoWindow : BaseWindowSingleton<EmployeeInfoWindow>
{
    public bool IsInteractive { get; private set; }

    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private TextMeshProUGUI NameNext;
    [SerializeField]
    private TextMeshProUGUI Surname;
    [SerializeField]
    private TextMeshProUGUI SurnameNext;
    [SerializeField]
    private Image Portrait;
    [SerializeField]
    private Image PortraitNext;
    [SerializeField]
    private Image LeaveIcon;
    [SerializeField]
    private Image LeaveIconNext;
    [SerializeField]
    private GameObject HapinessObject;
    [SerializeField]
    private GameObject HapinessObjectNext;
    [SerializeField]
    private GameObject HapinessHandle;
    [SerializeField]
    private GameObject HapinessHandleNext;
    [SerializeField]
    private EmployeeStats[] Stats;
    [SerializeField]
    private EmployeeStats[] StatsNext;
    [SerializeField]
    private GameObject HomeIcon;
    [SerializeField]
    private GameObject DrunkIcon;
    [SerializeField]
    private GameObject AlcoholicIcon;
	[SerializeField]
	private GameObject SnitchIcon;
	[SerializeField]
    private GameObject HomeIconNext;
    [SerializeField]
    private GameObject DrunkIconNext;
    [SerializeField]
    private GameObject AlcoholicIconNext;
    [SerializeField]
    private GameObject SnitchIconNext;
    [SerializeField]
    private Image[] HappinessBars;
    [SerializeField]
    private Image[] HappinessBarsNext;
    [SerializeField]
    private ItemInfo[] Perks;
    [SerializeField]
    private ItemInfo[] PerksNext;
    [SerializeField]
    private UIGroupNavigation GridGroup;
    [SerializeField]
    private UIGroupNavigation GridGroupNext;
	/// Perk information window ///
	[SerializeField, Space(20)]
    private TextMeshProUGUI ItemName;
    [SerializeField]
    private TextMeshProUGUI ItemNameNext;
    [SerializeField]
    private TextMeshProUGUI ItemDescription;
    [SerializeField]
    private TextMeshProUGUI ItemDescriptionNext;

    [SerializeField]
    private Button CloseButton;

    [SerializeField]
    private GameObject NextButton;
    [SerializeField]
    private GameObject PreviousButton;

    /// <summary>
    /// cop is the employee being shown, and cops is the paging order set by InitializeList.
    /// </summary>
    private Employee cop;
    private List<Employee> cops;

    public void Show(Employee employee)
    {
        cop = employee;
        Open();
        Initialize();

        InitializeList();
    }

    private void Initialize()
    {
        Surname.text = cop.Surname;
        Name.text = cop.FirstName;
        Portrait.sprite = cop.PortraitBig;
        LeaveIcon.gameObject.SetActive(cop.IsFired);

        // The happiness section appears only once a snitch exists, and it stays hidden for the
        // snitch.
        HapinessObject.SetActive(GameManager.State.Employees.Snitch.HaveSnitch && !cop.IsSnitch);

        // Bars below the happiness threshold are red and get brighter toward the threshold; the
        // rest are green and darker further right. With threshold 4, bar 0 has red 0.5, bar 3 has
        // red 0.65 and bar 4 has green 0.5.
        for (int i = 0; i < HappinessBars.Length; i++)
        {
            if (i < cop.Stats.HappinessThreshold)
            {
                HappinessBars[i].color = new Color(0.7f - 0.05f * cop.Stats.HappinessThreshold + 0.05f * i, 0.1f, 0.1f);
            }
            else
            {
                HappinessBars[i].color = new Color(0.1f, 0.7f - 0.05f * i, 0.1f);
            }
        }

        RectTransform handle = HapinessHandle.GetComponent<RectTransform>();

        // The handle moves 91 units per happiness point, so happiness 5 puts it at x = 455. At 0
        // it is shifted right and at 11 shifted left by half its width.
        switch (cop.Stats.Happiness)
        {
            case 0:
                handle.localPosition = new Vector3(91, 0, 0) * cop.Stats.Happiness + new Vector3(handle.sizeDelta.x / 2, 0, 0);
                break;
            case 11:
                handle.localPosition = new Vector3(91, 0, 0) * cop.Stats.Happiness - new Vector3(handle.sizeDelta.x / 2, 0, 0);
                break;
            default:
                handle.localPosition = new Vector3(91, 0, 0) * cop.Stats.Happiness;
                break;
        }

        HomeIcon.SetActive(!cop.IsWorkingToday);
        AlcoholicIcon.SetActive(cop.Stats.IsAlcoholic);
        DrunkIcon.SetActive(cop.Stats.IsDrunk && !cop.Stats.IsAlcoholic);
		SnitchIcon.SetActive(cop.IsSnitch);

		// The perk text starts on the ForceOpen skill until a perk is selected.
		ItemName.text = TacticsSkills.ForceOpen.GetAction().GetName();
        ItemDescription.text = TacticsSkills.ForceOpen.GetAction().GetDescription();

        IsInteractive = false;

        for (int i = 0; i < Stats.Length; i++)
        {
            Stats[i].Initialize(cop);
        }

        // Slot i is bound to the TacticsSkills value i, so Perks must follow the enum order. Each
        // slot is marked by whether this employee has that skill.
        int itemCount = Perks.Length;
        for (int i = 0; i < itemCount; i++)
        {
            TacticsSkills action = (TacticsSkills)i;
            Perks[i].Initialize(action, OnItemSelected, action.CopHasSkill(cop));
        }

        GridGroup.SelectFirstItem();
    }

    /// <summary>
    /// Mirrors Initialize for the twin panel that slides in; callers set cop to the neighbor before
    /// calling it.
    /// </summary>
    private void InitializeNext()
    {
        SurnameNext.text = cop.Surname;
        NameNext.text = cop.FirstName;
        PortraitNext.sprite = cop.PortraitBig;
        LeaveIconNext.gameObject.SetActive(cop.IsFired);

        HapinessObjectNext.SetActive(GameManager.State.Employees.Snitch.HaveSnitch && !cop.IsSnitch);

        for (int i = 0; i < HappinessBarsNext.Length; i++)
        {
            if (i < cop.Stats.HappinessThreshold)
            {
                HappinessBarsNext[i].color = new Color(0.7f - 0.05f * cop.Stats.HappinessThreshold + 0.05f * i, 0.1f, 0.1f);
            }
            else
            {
                HappinessBarsNext[i].color = new Color(0.1f, 0.7f - 0.05f * i, 0.1f);
            }
        }

        RectTransform handle = HapinessHandleNext.GetComponent<RectTransform>();

        switch (cop.Stats.Happiness)
        {
            case 0:
                handle.localPosition = new Vector3(91, 0, 0) * cop.Stats.Happiness + new Vector3(handle.sizeDelta.x / 2, 0, 0);
                break;
            case 11:
                handle.localPosition = new Vector3(91, 0, 0) * cop.Stats.Happiness - new Vector3(handle.sizeDelta.x / 2, 0, 0);
                break;
            default:
                handle.localPosition = new Vector3(91, 0, 0) * cop.Stats.Happiness;
                break;
        }

        HomeIconNext.SetActive(!cop.IsWorkingToday);
        AlcoholicIconNext.SetActive(cop.Stats.IsAlcoholic);
        DrunkIconNext.SetActive(cop.Stats.IsDrunk && !cop.Stats.IsAlcoholic);
		SnitchIconNext.SetActive(cop.IsSnitch);

		ItemNameNext.text = TacticsSkills.ForceOpen.GetAction().GetName();
        ItemDescriptionNext.text = TacticsSkills.ForceOpen.GetAction().GetDescription();

        IsInteractive = false;

        for (int i = 0; i < StatsNext.Length; i++)
        {
            StatsNext[i].Initialize(cop);
        }

        int itemCount = PerksNext.Length;
        for (int i = 0; i < itemCount; i++)
        {
            TacticsSkills action = (TacticsSkills)i;
            PerksNext[i].Initialize(action, OnItemSelected, action.CopHasSkill(cop));
        }

        GridGroupNext.SelectFirstItem();
    }

    /// <summary>
    /// Selection callback for the perks of both panels, but ShowItemInfo writes only the primary
    /// panel's item text.
    /// </summary>
    private void OnItemSelected(ItemInfo button)
    {
        button.Select();
        ShowItemInfo(button.Item);
    }

    public void OnCloseButton()
    {
        Animator.SetBool("Next", true);
        Close();
    }

    /// <summary>
    /// Input is ignored mid-transition or outside WindowVisible, so one slide cannot start during
    /// another.
    /// </summary>
    public void Previous()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("WindowVisible"))
        {
            return;
        }

        // The list is rebuilt first so paging follows the current roster. If cop is first or not
        // in the list, nothing happens.
        InitializeList();

        int index = cops.IndexOf(cop);
        if (index > -1 && index > 0)
        {
            cop = cops[index - 1];
            InitializeNext();
            Animator.SetTrigger("Left");
        }
    }

    public void Next()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if (!Animator.GetCurrentAnimatorStateInfo(0).IsName("WindowVisible"))
        {
            return;
        }

        InitializeList();

        int index = cops.IndexOf(cop);
        if (index > -1 && index < cops.Count - 1)
        {
            cop = cops[index + 1];
            InitializeNext();
            Animator.SetTrigger("Right");
        }
    }

    /// <summary>
    /// With no personnel screen open, paging covers a copy of the current shift sorted descending
    /// by Employee.CompareTo (b compared to a). Otherwise it uses the full employee list itself.
    /// </summary>
    private void InitializeList()
    {
        if (!PersonnelScreen.AnyIsOpen)
        {
            cops = new List<Employee>(GameManager.State.Employees.CurrentShift);
            cops.Sort((Employee a, Employee b) => { return b.CompareTo(a); });
        }
        else
        {
            cops = GameManager.State.Employees.Employees;
        }
    }

    /// <summary>
    /// Both arrows are hidden while a gamepad is in use, and each is hidden at its end of the list.
    /// </summary>
    protected override void Update()
    {
        int index = cops.IndexOf(cop);
        NextButton.SetActive(!InputManager.UsingGamepad && index < cops.Count - 1);
        PreviousButton.SetActive(!InputManager.UsingGamepad && index > 0);
    }
    private void ShowItemInfo(TacticsSkills item)
    {
        ItemName.text = item.GetAction().GetName();
        ItemDescription.text = item.GetAction().GetDescription();
    }
}
