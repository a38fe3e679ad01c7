/*
 * List card for the sniper action: highlighting calls the highlight callback, and a click calls
 * the click callback only when the phase controller reports no sniper cooldown. Initialize must
 * run first, since Update and UpdateCard read the stored battle. Update animates a cooldown
 * overlay and ring toward the controller's cooldown and records that value only after both have
 * settled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display card for sniper rifle.
/// </summary>
public class TacticsSniperCard : ListUIItem {

    [SerializeField]
    private GameObject KillIcon;

    [SerializeField]
    private GameObject UncoverObject;

    [SerializeField]
    private GameObject Disabled;

    [SerializeField]
    private SniperCard Card;

    [SerializeField]
    private Image Cooldown;

    [SerializeField]
    private Image CooldownRing;

    Battle battle;

    System.Action highlightCallback;

    System.Action clickCallback;

    private Color cooldownColor;

    /// <summary>
    /// Cooldown the visuals last settled on; Update does nothing while it equals the controller's
    /// value.
    /// </summary>
    private int currentCooldown;

    private const float FadeSpeed = 4f;

    private const float FillSpeed = 1f;

    /// <summary>
    /// Initializes sniper card with battle instance, callbacks for highlighting and clicking. 
    /// </summary>
    public void Initialize(Battle battle, System.Action highlightCallback, System.Action clickCallback)
    {
        Card.Initialize();
        this.battle = battle;
        this.highlightCallback = highlightCallback;
        this.clickCallback = clickCallback;
        currentCooldown = 0;
        // The overlay starts transparent and the ring empty, matching a zero cooldown.
        cooldownColor = new Color(1, 1, 1, 0);
        Cooldown.color = cooldownColor;
        CooldownRing.fillAmount = 0;
    }

    /// <summary>
    /// Updates sniper card, checking whether it is available.
    /// </summary>
    public void UpdateCard()
    {
        Disabled.SetActive(battle.PhaseController.SniperCooldownTurns > 0);
    }

    protected override void OnSelect()
    {
        highlightCallback();
    }

    protected override void OnClick()
    {
        if(battle.PhaseController.SniperCooldownTurns == 0)
            clickCallback();
    }

    void Update()
    {
        if(battle == null)
            return;
        if(currentCooldown == battle.PhaseController.SniperCooldownTurns)
            return;

        bool alphaFinished = false;
        int targetCooldown = battle.PhaseController.SniperCooldownTurns;
        // The overlay fades out for a zero cooldown and in otherwise, at 4 per second or about a
        // quarter second; between two non-zero values it is already opaque and finishes at once.
        if(targetCooldown == 0)
        {
            cooldownColor.a -= Time.deltaTime * FadeSpeed;
            if(cooldownColor.a <= 0)
            {
                cooldownColor.a = 0;
                alphaFinished = true;
            }
        }
        else
        {
            cooldownColor.a += Time.deltaTime * FadeSpeed;
            if(cooldownColor.a >= 1)
            {
                cooldownColor.a = 1;
                alphaFinished = true;
            }
        }
        Cooldown.color = cooldownColor;

        bool ringFinished = false;
        // Ring fill is the cooldown over 4: a cooldown of 2 targets 0.5, which an empty ring
        // reaches in half a second at FillSpeed 1.
        float desiredFill = (float)targetCooldown / 4;
        if(CooldownRing.fillAmount < desiredFill)
        {
            CooldownRing.fillAmount += Time.deltaTime * FillSpeed;
            if(CooldownRing.fillAmount >= desiredFill)
            {
                CooldownRing.fillAmount = desiredFill;
                ringFinished = true;
            }
        }
        else
        {
            CooldownRing.fillAmount -= Time.deltaTime * FillSpeed;
            if(CooldownRing.fillAmount <= desiredFill)
            {
                CooldownRing.fillAmount = desiredFill;
                ringFinished = true;
            }
        }

        // The settled value is stored only after both animations reach their targets, so they keep
        // running on later frames until then.
        if(alphaFinished && ringFinished)
            currentCooldown = targetCooldown;
    }
}
