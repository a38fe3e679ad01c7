/*
 * Runs one employee's card in the UI. Initialize binds an Employee and draws the whole card; after
 * that the owner calls CheckForChanges to refresh it. Each refresh compares the employee against
 * cached values (energy, professionalism and the healthy, injured and dead flags), so the health
 * look is switched only on a difference. The leave icon and the top-left status icons are rebuilt
 * on every refresh. The health look is applied by TurnDead, TurnInjured or TurnHealthy, which swap
 * the background, colors, portrait material and icons. UpdateAssaultIcons is driven separately
 * with an assault entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class EmployeeCard : MonoBehaviour
{
    [SerializeField]
    private Image Background;

    [SerializeField]
    private TMPro.TextMeshProUGUI SurnameText;

    [SerializeField]
    private Image ProfessionalismStar;

    [SerializeField]
    private TMPro.TextMeshProUGUI ProfessionalismText;

    [SerializeField]
    private Image Portrait;

    [SerializeField]
    [FormerlySerializedAs("Badges")]
    private Image LeaveIcon;

    [SerializeField]
    private Image[] TopLeftIcons = new Image[3];

    [SerializeField]
    private Image InjuryIcon;

    [SerializeField]
    private Image InjuryCounter;

    [SerializeField]
    private Image EnergyBar;

    [SerializeField]
    private GameObject DeadIcon;

    [SerializeField]
    private Material GrayscaleMaterial;

    [SerializeField]
    public EmployeeOccupationUI Occupation;

    [SerializeField]
    private Image[] AssaultEntryIcons = new Image[3];

    /// <summary>
    /// Set by Initialize and read by every other method, so Initialize must run before
    /// CheckForChanges, ShowInfo or the icon updates.
    /// </summary>
    public Employee Employee { get; private set; }

    private int previousProfessionalism;
    private int previousEnergy = -1;
    private bool wasHealthy;
    private bool wasInjured;
    private bool wasDead;

    public void Initialize(Employee employee)
    {
        Employee = employee;
        SurnameText.text = employee.Surname;
        Portrait.sprite = Employee.Portrait;
        // A negative bias makes sampling pick a sharper mip level; it is set on the texture
        // itself, so every sprite using that texture is affected.
        Portrait.sprite.texture.mipMapBias = -0.5f;

        SetEnergy(Employee.Stats.Energy);
        // The cached flags are set to the opposite of the current state, and professionalism to
        // -1, so the UpdateInfo call below sees every field as changed and draws the full card.
        previousProfessionalism = -1;
        wasHealthy = !Employee.IsHealthy;
        wasInjured = !employee.Injured;
        wasDead = !employee.IsDead;
        UpdateInfo();
        if (Occupation != null)
        {
            Occupation.Initialize(Employee);
        }
    }

    public void CheckForChanges()
    {
        if (Occupation != null)
        {
            Occupation.CheckForOccupationChange();
        }
        // Animates from the last drawn energy to the current value, then caches it so the same
        // change does not restart the animation on the next call.
        if (Employee.Stats.Energy != previousEnergy)
        {
            StartCoroutine(EnergyAnimation(previousEnergy, Employee.Stats.Energy));
            previousEnergy = Employee.Stats.Energy;
        }
        UpdateInfo();
    }


    /// <summary>
    /// Fill is interpolated between the two raw energy values and then divided by the maximum
    /// energy. Mathf.Lerp clamps t, so the final frame lands exactly on newEnergy. Example with
    /// maximum 5, going from 2 to 4: at t = 0.5 the fill is 3 / 5 = 0.6, and the color is the
    /// gradient sampled at 0.6.
    /// </summary>
    public IEnumerator EnergyAnimation(int originalEnergy, int newEnergy)
    {
        float duration = 1;
        Gradient gradient = EmployeeDatabase.Instance.EnergyColor;
        float t = 0;
        while (t <= 1)
        {
            t += Time.unscaledDeltaTime / duration;
            float fill = Mathf.Lerp(originalEnergy, newEnergy, t) / GameParametersDatabase.Instance.EmployeeMaxEnergy;
            EnergyBar.fillAmount = fill;
            EnergyBar.color = gradient.Evaluate(fill);
            yield return null;
        }
    }

    public void UpdatePortrait()
    {
        Portrait.sprite = Employee.Portrait;
    }

    public void ShowInfo()
    {
        EmployeeInfoWindow.Instance.Show(Employee);
    }

    /// <summary>
    /// Hides the bar for a dead employee. Otherwise it shows the bar filled to energy over maximum
    /// energy, colored from EnergyColors indexed by energy minus one, so energy 1 uses the first
    /// color.
    /// </summary>
    private void SetEnergy(int energy)
    {
        if (Employee.IsDead)
        {
            EnergyBar.gameObject.SetActive(false);
            return;
        }
        EnergyBar.gameObject.SetActive(true);
        EnergyBar.fillAmount = (float)Employee.Stats.Energy / (float)GameParametersDatabase.Instance.EmployeeMaxEnergy;
        EnergyBar.color = EmployeeDatabase.Instance.EnergyColors[Employee.Stats.Energy - 1];
        previousEnergy = energy;
    }

    private void UpdateInfo()
    {
        if (previousProfessionalism != Employee.Stats.Professionalism)
        {
            ProfessionalismText.text = Employee.Stats.Professionalism.ToString();
            previousProfessionalism = Employee.Stats.Professionalism;
        }

        // The health look is re-applied whenever any of the three flags differs from its cached
        // copy.
        if (Employee.Injured != wasInjured || wasDead != Employee.IsDead || wasHealthy != Employee.IsHealthy)
        {
            wasInjured = Employee.Injured && !Employee.IsDead;
            wasDead = Employee.IsDead;
            wasHealthy = Employee.IsHealthy;

            // Dead is checked first, so an employee who is both dead and injured gets the dead
            // look.
            if (Employee.IsDead)
            {
                TurnDead();
            }
            else if (Employee.Injured)
            {
                TurnInjured(Employee.InjuredDays);
            }
            else
            {
                TurnHealthy();
            }
        }

        // Refreshed on every call, not only when the health state differs.
        LeaveIcon.gameObject.SetActive(Employee.IsFired);

        SetTopLeftIcons();
    }

    public void TurnHealthy()
    {
        Background.sprite = EmployeeDatabase.Instance.CardNormal;
        ProfessionalismStar.color = EmployeeDatabase.Instance.ProfessionalismColorNormal;
        ProfessionalismText.color = EmployeeDatabase.Instance.ProfessionalismColorNormal;
        Portrait.color = Color.white;
        Portrait.material = null;
        DeadIcon.SetActive(false);
        InjuryIcon.gameObject.SetActive(false);
        InjuryCounter.gameObject.SetActive(false);
        SetEnergy(Employee.Stats.Energy);
    }

    public void TurnInjured(int injuredDays)
    {
        Background.sprite = EmployeeDatabase.Instance.CardInjured;
        Portrait.material = null;
        Portrait.color = EmployeeDatabase.Instance.PortraitColorInjured;
        ProfessionalismStar.color = EmployeeDatabase.Instance.ProfessionalismColorInjured;
        ProfessionalismText.color = EmployeeDatabase.Instance.ProfessionalismColorInjured;
        DeadIcon.SetActive(false);
        InjuryIcon.gameObject.SetActive(true);
        InjuryCounter.gameObject.SetActive(true);
        // The counter fill is the day count over six, so 3 days fill half of it.
        InjuryCounter.fillAmount = injuredDays / 6f;
        SetEnergy(Employee.Stats.Energy);
    }

    public void TurnDead()
    {
        Background.sprite = EmployeeDatabase.Instance.CardDead;
        ProfessionalismStar.color = EmployeeDatabase.Instance.ProfessionalismColorDead;
        ProfessionalismText.color = EmployeeDatabase.Instance.ProfessionalismColorDead;
        Portrait.color = Color.white;
        Portrait.material = GrayscaleMaterial;
        DeadIcon.SetActive(true);
        InjuryIcon.gameObject.SetActive(false);
        InjuryCounter.gameObject.SetActive(false);
        EnergyBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills up to three slots in a fixed order. First comes one activity icon: assault
    /// reservation, else investigation, else the home icon before the day starts for someone not
    /// working today with HireDay above zero. Then comes alcoholic or drunk, where alcoholic wins,
    /// and then snitch. Leftover slots are hidden. Example: a drunk snitch with no activity gets
    /// drunk in slot 0, snitch in slot 1, and slot 2 hidden.
    /// </summary>
    private void SetTopLeftIcons()
    {
        if (Employee.IsDead)
        {
            TopLeftIcons[0].gameObject.SetActive(false);
            TopLeftIcons[1].gameObject.SetActive(false);
            TopLeftIcons[2].gameObject.SetActive(false);

        }
        else
        {
            int index = 0;
            if (Employee.IsReservedForAssult)
            {
                TopLeftIcons[index].gameObject.SetActive(true);
                TopLeftIcons[index++].sprite = EmployeeDatabase.Instance.AssaultIcon;
            }
            else if (Employee.InvestigationAction != InvestigationActions.None)
            {
                TopLeftIcons[index].gameObject.SetActive(true);
                TopLeftIcons[index++].sprite = Employee.InvestigationAction == InvestigationActions.FindClues ? EmployeeDatabase.Instance.FindCluesIcon : EmployeeDatabase.Instance.FindFramesIcon;
            }
            else if (!Employee.IsWorkingToday && Employee.HireDay > 0 && !GameManager.State.DayStarted)
            {
                TopLeftIcons[index].gameObject.SetActive(true);
                TopLeftIcons[index++].sprite = EmployeeDatabase.Instance.HomeIcon;
            }

            if (Employee.Stats.IsAlcoholic || Employee.Stats.IsDrunk)
            {
                TopLeftIcons[index].gameObject.SetActive(true);
                TopLeftIcons[index++].sprite = Employee.Stats.IsAlcoholic ? EmployeeDatabase.Instance.AlcoholicIcon : EmployeeDatabase.Instance.DrunkIcon;
            }

			if (Employee.IsSnitch)
			{
				TopLeftIcons[index].gameObject.SetActive(true);
				TopLeftIcons[index++].sprite = EmployeeDatabase.Instance.SnitchIcon;
			}

			for (; index < 3; index++)
			{
				TopLeftIcons[index].gameObject.SetActive(false);
			}

        }
    }


    

    /// <summary>
    /// All icons are hidden when not requested, when an investigation action is set, or when the
    /// employee is not loyal. Otherwise levels are scanned from i = 2 down to 0, and each unlocked
    /// level the employee qualifies for (passed as i + 1) fills the next slot. Entry index 1 uses
    /// the A sprites and any other index uses B. Example: levels 0 and 2 qualify, so slot 0 shows
    /// level 2, slot 1 shows level 0, and slot 2 is hidden.
    /// </summary>
    public void UpdateAssaultIcons(AssaultEntry entry, bool setActive)
    {
        if (!setActive || Employee.InvestigationAction != InvestigationActions.None || !Employee.Stats.IsLoyal)
        {
            AssaultEntryIcons[0].gameObject.SetActive(false);
            AssaultEntryIcons[1].gameObject.SetActive(false);
            AssaultEntryIcons[2].gameObject.SetActive(false);
        }
        else
        {
            int index = 0;
            for (int i = 2; i >= 0; i--)
            {
                if (entry.IntelUnlocked[i] && entry.CopQualified(Employee, i + 1, true))
                {
                    AssaultEntryIcons[index].gameObject.SetActive(true);
                    AssaultEntryIcons[index].sprite = entry.Index == 1 ? EmployeeDatabase.Instance.AssaultEntryA[i] : EmployeeDatabase.Instance.AssaultEntryB[i];
                    index++;
                }
            }
            for (int i = index; i < 3; i++)
            {
                AssaultEntryIcons[i].gameObject.SetActive(false);
            }
        }
    }

}
