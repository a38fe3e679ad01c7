/*
 * Shows one skill from a pickable list, with its action icon, and forwards hover, selection and
 * click to callbacks given in Initialize. Clicks are dropped while IsPickedUp is set, and that
 * flag also drives the animator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillButton : ListUIItem
{
    public TacticsSkills Skill { get; private set; }
    public bool IsPickedUp
    {
        get => isPickedUp;
        set
        {
            isPickedUp = value;
            Animator.SetBool(IsPickedHash, value);
        }
    }

    [SerializeField] private Animator Animator = null;
    [SerializeField] private Button Button = null;

    [SerializeField] private Image Icon = null;
    
    private bool isPickedUp;

    private static int IsPickedHash = Animator.StringToHash("IsPicked");

    private System.Action<SkillButton> highlightCallback;
    private System.Action<SkillButton> clickCallback;

    public void Initialize(TacticsSkills skill, System.Action<SkillButton> highlightCallback, System.Action<SkillButton> clickCallback)
    {
        Skill = skill;

        // The icon comes from the action tied to the skill, not from the skill itself.
        Icon.sprite = TacticsDatabase.GetActionIcon(skill.GetAction());

        this.highlightCallback = highlightCallback;
        this.clickCallback = clickCallback;
    }

    protected override void OnClick()
    {
        base.OnClick();

        // The base click handling still runs for a picked-up skill; only the callback is skipped.
        if (IsPickedUp)
            return;

        // Initialize must come first, since the callbacks are invoked without a null check.
        clickCallback(this);
    }

    protected override void OnPointerEnter()
    {
        highlightCallback(this);
        Select();
    }

    protected override void OnSelect()
    {
        highlightCallback(this);
    }
}
