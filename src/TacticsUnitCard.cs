using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card with cop info in the tactics battle.
/// </summary>
public class TacticsUnitCard : ListUIItem
{
    [SerializeField]
    EmployeeCard Card;

    [SerializeField]
    Animator Animator;

    [SerializeField]
    GameObject Disabled;

    [SerializeField]
    Image ActionPoints;

    [SerializeField]
    Sprite[] ActionPointSprites;

    /// <summary>
    /// Cop info instance.
    /// </summary>
    public Cop Cop { get; private set; }

    static int IsSelectedHash = Animator.StringToHash("IsSelected");

    // Callbacks
    System.Action<TacticsUnitCard> onSelect;
    System.Action<TacticsUnitCard> onDeselect;
    System.Action<TacticsUnitCard> onClick;

    /// <summary>
    /// Initializes card with cop inforamtion and callbacks.
    /// </summary>
    /// <param name="cop">Cop for the card to display.</param>
    /// <param name="onSelect">Called when highlighted.</param>
    /// <param name="onDeselect">Called when unhighlighted.</param>
    /// <param name="onClick">Called when clicked.</param>
    public void Initialize(Cop cop, System.Action<TacticsUnitCard> onSelect, System.Action<TacticsUnitCard> onDeselect, System.Action<TacticsUnitCard> onClick)
    {
        Cop = cop;
        Card.Initialize(cop.EmployeeData);
        this.onSelect = onSelect;
        this.onDeselect = onDeselect;
        this.onClick = onClick;
        Card.enabled = false;
    }

    void Update()
    {
        Animator.SetBool(IsSelectedHash, Cop.IsSelected);
        Disabled.SetActive(!Cop.CanBeSelectedByPlayer);
        UpdateActionPoints();
        if(Cop.IsDead)
            Card.TurnDead();
        else if(Cop.Injury != InjuryBodyParts.None)
            Card.TurnInjured(Cop.Injury.GetHospitalDays());
    }

    /// <summary>
    /// Starts at -1 so the first update always sets the icon.
    /// </summary>
    int points = -1;

    private void UpdateActionPoints()
    {
        if(Cop.ActionPoints == points)
            return;
        points = Cop.ActionPoints;
        if(points == 0)
            ActionPoints.enabled = false;
        else
        {
            ActionPoints.enabled = true;
            // There is no clamp here: action points above the sprite count, or below zero, would
            // index out of range.
            ActionPoints.sprite = ActionPointSprites[points - 1];
        }
    }

    protected override void OnSelect()
    {
        // With a gamepad, highlighting a card also selects the cop.
        if(InputManager.UsingGamepad)
            TrySelectCard();
        onSelect(this);
    }

    protected override void OnDeselect()
    {
        onDeselect(this);
    }

    protected override void OnClick()
    {
        TrySelectCard();
    }

    /// <summary>
    /// Tries to select card if it is not disabled.
    /// </summary>
    private void TrySelectCard()
    {
        // Cops that can't be selected play a shake animation instead of running the click
        // callback.
        if(Cop.CanBeSelectedByPlayer)
            onClick(this);
        else
            Animator.SetTrigger("Shake");
    }
}
