/*
 * Stands for one body-part action in a list: Initialize stores the action and two handlers, sets
 * interactability from the action and starts the chance animation, while highlight and click pass
 * this button to the stored handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class BodyPartButton : UIListItem
{
    [SerializeField]
    public InjuryBodyParts BodyPart;
    [SerializeField]
    private Image ChanceFill;
    [SerializeField]
    private RectTransform ChancePoint;

    public TacticsAction Action { get; private set; }
    
    private Action<BodyPartButton> highlighted;
    private Action<BodyPartButton> clicked;

    public void Initialize(TacticsAction action, Action<BodyPartButton> highlighted, Action<BodyPartButton> clicked)
    {
        Action = action;
        this.highlighted = highlighted;
        this.clicked = clicked;
        Interactable = action.IsEnabled;
        StartCoroutine(RadialMenuItem.AnimateChanceUI(ChanceFill, ChancePoint, 37, action.Chance, 0));
    }

    /// <summary>
    /// Initialize must run before any highlight or click, since the handlers start out null.
    /// </summary>
    protected override void OnHighlight()
    {
        highlighted(this);
    }

    protected override void OnClick()
    {
        clicked(this);
    }
}
