/*
 * Draws a name plate and status panel that follows one unit on screen. Initialize fills it in and
 * starts it collapsed; each Update moves it to the manager's overlay position, advances the show
 * or hide transition, and rebuilds the contents whenever a cached status value no longer matches
 * the unit. Hide only flips a flag: the panel shrinks over later frames and, once fully collapsed,
 * deactivates itself and returns to the manager's pool.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UnitOverlayInfo : MonoBehaviour
{
    public TacticsUnit Unit { get; private set; }

    [SerializeField]
    private RectTransform RectTransform;
    [SerializeField]
    private CanvasGroup CanvasGroup;
    [SerializeField]
    private RectTransform ItemsList;
    [SerializeField]
    private TextMeshProUGUI Name;
    [SerializeField]
    private Image NameBackground;
    [SerializeField]
    private Color CopColor;
    [SerializeField]
    private Color EnemyColor;

    [SerializeField]
    private GameObject BloodlossGroup;
    [SerializeField]
    private Image BloodlossRing;
    [SerializeField]
    private GameObject StunGroup;
    [SerializeField]
    private Image StunRing;
    [SerializeField]
    private GameObject SafeZone;
    [SerializeField]
    private GameObject InjuredLeg;
    [SerializeField]
    private GameObject InjuredHand;
    [SerializeField]
    private GameObject Arrested;
    [SerializeField]
    private GameObject Interrogated;
    [SerializeField]
    private Sprite[] Rings;

    private UnitOverlayInfoManager manager;

    private bool isShowing = false;
    /// <summary>
    /// Unit values as of the last UpdateInfo; Update compares them with the unit to decide when to
    /// rebuild.
    /// </summary>
    private int bloodloss;
    private int stuns;
    private bool safeZone;
    private bool arrested;
    private bool interrogated;

    /// <summary>
    /// Panel heights for the full status panel and for the name strip alone, chosen in SetSize.
    /// </summary>
    private const int fullHeight = 108;
    private const int nameOnlyHeight = 23;

    public void Initialize(TacticsUnit unit, UnitOverlayInfoManager manager)
    {
        Unit = unit;
        this.manager = manager;
        gameObject.SetActive(true);
        UpdateInfo();
        RectTransform.anchoredPosition = manager.GetOverlayPosition(Unit.transform.position);
        SetSize(0);
        CanvasGroup.alpha = 0;
        // Starting at state 0 with isShowing set makes UpdateVisibility grow the panel in from
        // zero width.
        state = 0;
        isShowing = true;
    }

    public void Hide()
    {
        isShowing = false;
    }

    private void UpdateInfo()
    {
        // Enemies show the tactics state's leader or suspect name; cops show their employee
        // surname.
        if (Unit is Enemy)
        {
            if ((Unit as Enemy).IsLeader)
            {
                Name.text = GameManager.State.Tactics.LeaderName;
            }
            else
            {
                Name.text = GameManager.State.Tactics.SuspectName;
            }
            NameBackground.color = EnemyColor;
        }
        else
        {
            Name.text = (Unit as Cop).EmployeeData.Surname;
            NameBackground.color = CopColor;
        }

        safeZone = Unit.IsInSafeZone;
        SafeZone.SetActive(Unit.IsInSafeZone);
        // A unit in a safe zone or a dead unit shows only the name and, if in a safe zone, the
        // safe zone icon; the cached bloodloss and stun values are not refreshed.
        if (Unit.IsInSafeZone || Unit.IsDead)
        {
            BloodlossGroup.SetActive(false);
            InjuredHand.SetActive(false);
            InjuredLeg.SetActive(false);
            StunGroup.SetActive(false);
            Arrested.SetActive(false);
            Interrogated.SetActive(false);
            return;
        }

        bloodloss = Unit.BloodlossTurnsTillDeath;
        stuns = Unit.RemainingStunnedTurns;

        bool bloodlossVisible = Unit.BloodlossTurnsTillDeath > 0;

        BloodlossGroup.gameObject.SetActive(bloodlossVisible);
        BloodlossRing.gameObject.SetActive(bloodlossVisible);
        if (bloodlossVisible)
        {
            // The sprite is picked by the full bloodloss length and the fill is the share left: 2
            // of 3 turns left shows Rings[2] at two thirds fill.
            BloodlossRing.sprite = Rings[Unit.BloodlossTurns - 1];
            BloodlossRing.fillAmount = (float)Unit.BloodlossTurnsTillDeath / Unit.BloodlossTurns;
            // Injury icons show only while bleeding, and a torso injury lights both the hand and
            // leg icons.
            InjuredHand.SetActive(Unit.Injury == InjuryBodyParts.Hand || Unit.Injury == InjuryBodyParts.Torso);
            InjuredLeg.SetActive(Unit.Injury == InjuryBodyParts.Leg || Unit.Injury == InjuryBodyParts.Torso);
        }
        else
        {
            InjuredHand.SetActive(false);
            InjuredLeg.SetActive(false);
        }

        bool stunVisible = Unit.RemainingStunnedTurns > 0;
        StunGroup.SetActive(stunVisible);
        StunRing.gameObject.SetActive(stunVisible);
        if (stunVisible)
        {
            // Same scheme for stuns: 1 of 2 turns left shows Rings[1] at half fill.
            StunRing.sprite = Rings[Unit.StunnedTurns - 1];
            StunRing.fillAmount = (float)Unit.RemainingStunnedTurns / Unit.StunnedTurns;
        }

        arrested = Unit is Enemy && (Unit as Enemy).IsArrested;
        Arrested.SetActive(arrested);

        interrogated = Unit is Enemy && (Unit as Enemy).IsInterrogated;
        Interrogated.SetActive(interrogated);
    }

    private void SetSize(float width)
    {
        // Height depends on whether the manager reports any status icons for the unit; width comes
        // from the transition.
        if (manager.UnitCanHaveOverlayIcons(Unit))
        {
            RectTransform.sizeDelta = new Vector2(width, fullHeight);
        }
        else
        {
            RectTransform.sizeDelta = new Vector2(width, nameOnlyHeight);
        }
    }

    private void Update()
    {
        UpdateVisibility();
        RectTransform.anchoredPosition = manager.GetOverlayPosition(Unit.transform.position);

        // A change in bloodloss, stun, safe zone, arrest or interrogation since the last rebuild
        // triggers UpdateInfo.
        if (Unit.BloodlossTurnsTillDeath != bloodloss || Unit.RemainingStunnedTurns != stuns ||
            Unit.IsInSafeZone != safeZone || 
            (arrested != (Unit is Enemy && (Unit as Enemy).IsArrested)) ||
            (interrogated != (Unit is Enemy && (Unit as Enemy).IsInterrogated))
            )
        {
            UpdateInfo();
        }
    }

    /// <summary>
    /// Transition progress from 0, collapsed, to 1, fully shown; it rises at 2 per second and falls
    /// at 4, so opening takes half a second and closing a quarter.
    /// </summary>
    private float state;
    private const float enterSpeed = 2f;
    private const float exitSpeed = 4f;

    private void UpdateVisibility()
    {
        if (isShowing)
        {
            // Once fully shown, size and alpha are no longer recomputed.
            if (state == 1)
            {
                return;
            }
            state = Mathf.Clamp01(state + Time.deltaTime * enterSpeed);
        }
        else
        {
            if (state == 0)
            {
                // The panel is deactivated and pooled only on the frame after the state has
                // reached 0.
                gameObject.SetActive(false);
                manager.ReuseOveraly(this);
                return;
            }
            else
            {
                state = Mathf.Clamp01(state - Time.deltaTime * exitSpeed);
            }
        }

        // Target width is the larger of the items list width and the name width plus 20 of
        // padding.
        var originalWidth = ItemsList.sizeDelta.x;
        var nameWidth = Name.preferredWidth + 20;
        float fullWidth = Mathf.Max(originalWidth, nameWidth);
        // Eased progress runs in two halves: the first widens the panel, the second fades it in.
        // At eased 0.25 the width is half of full and alpha 0; at 0.75 the width is full and alpha
        // 0.5.
        float finalState = Mathf.SmoothStep(0, 1, state);
        SetSize(Mathf.Clamp01(finalState * 2) * fullWidth);
        var canvasAlpha = Mathf.Clamp01((finalState - 0.5f) * 2);
        CanvasGroup.alpha = canvasAlpha;
        Name.alpha = canvasAlpha;
    }
}
