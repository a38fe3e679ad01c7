/*
 * A list button for one text quest option. Initialize stores the option and a click callback, and
 * a click passes the button itself to that callback. Selection, the assigned cop's portrait and
 * darkening are shown through Animator booleans, which are set only while the object is active in
 * the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextQuestOptionButton : UIListItem
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private TextMeshProUGUI Text;
    [SerializeField]
    private Image Portrait;
    [SerializeField]
    private Image Sniper;

    private bool isChosen;
    public bool IsChosen
    {
        get
        {
            return isChosen;
        }
        set
        {
            isChosen = value;

            if (gameObject.activeInHierarchy)
            {
                Animator.SetBool("IsSelected", value);
            }
        }
    }

    public TextQuestOption Option { get; private set; }

    private Action<TextQuestOptionButton> clickCallback;
    public void Initialize(TextQuestOption option, Action<TextQuestOptionButton> clickCallback)
    {
        Option = option;
        this.clickCallback = clickCallback;

        Text.text = option.Text;
        // Sets the field directly instead of going through the property, so no animator call is
        // made here.
        isChosen = false;

        Sniper.enabled = Option.IsSniper;
    }

    public void SetCop(Employee cop)
    {
        if (cop == null)
        {
            if (gameObject.activeInHierarchy)
            {
                Animator.SetBool("IsCopSelected", false);
            }
        } else
        {
            Portrait.sprite = cop.PortraitWide;
            if (gameObject.activeInHierarchy)
            {
                Animator.SetBool("IsCopSelected", true);
            }
        }
    }

    /// <summary>
    /// Sniper options are never darkened, but a request to undarken still reaches their animator.
    /// </summary>
    public void Darken(bool darken)
    {
        if (Option.IsSniper && darken)
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            Animator.SetBool("Darken", darken);
        }
    }

    protected override void OnClick()
    {
        clickCallback(this);
    }
}
