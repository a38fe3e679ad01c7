using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Use this script in the picture/UI object that represents a cop, to initiate a small hint that we can request a more detailed info about the cop
/// </summary>
public class EmployeeCardTooltipActivator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// Disabling immediately hides the hint and the details and resets the delay, so nothing stays
    /// on screen from a card that can no longer show a tooltip.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }

        set
        {
            if(value == isEnabled)
            {
                return;
            }
            isEnabled = value;
            if (!isEnabled)
            {
                HideDetails();
                HideInputHint();
                isActive = false;
                tooltipShowTimer = 0;
            }
        }
    }

    /// <summary>
    /// Object that displays the tooltip
    /// </summary>
    [SerializeField]
    private EmployeeCard Card;

    /// <summary>
    /// Rect transform of the icon
    /// </summary>
    [SerializeField]
    private RectTransform RectTransform;

    /// <summary>
    /// Offset of the tooltip
    /// </summary>
    [SerializeField]
    private Vector2 TooltipOffset = new Vector2(0, 20);

    /// <summary>
    /// Delay before showing the tooltip hint, when the card is selected
    /// </summary>
    [SerializeField]
    [Tooltip("Delay before showing the tooltip hint, when the card is selected")]
    private float Delay = 0.5f;

    /// <summary>
    /// CopTooltip template used for instantiating the card
    /// </summary>
    [SerializeField]
    private CopTooltipBase TooltipTemplate;

    /// <summary>
    /// Is mouse over the card
    /// </summary>
    private bool mouseOver;

    /// <summary>
    /// Is the button selected (can be controlled by a gamepad)
    /// </summary>
    private bool isSelected;

    /// <summary>
    /// Is tooltip displayed
    /// </summary>
    private bool isActive;

    /// <summary>
    /// Can is be displayed at all
    /// </summary>
    private bool isEnabled = true;

    /// <summary>
    /// Time the card has been hovered or selected. The hint appears once this passes Delay.
    /// </summary>
    private float tooltipShowTimer;

    /// <summary>
    /// Instance of the tooltip object. It is created on demand and shared between the instances.
    /// </summary>
    private static CopTooltipBase tooltipObject;    


    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        mouseOver = true;
    }
   
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
    }

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        isSelected = true;
    }

    void IDeselectHandler.OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
    }

    /// <summary>
    /// The early exit while isActive is still true lets one more pass run after the pointer leaves,
    /// which hides the tooltip.
    /// </summary>
    private void Update()
    {
        if (!mouseOver && !isSelected && !isActive)
        {
            tooltipShowTimer = 0;
            return;
        }

        if (!isEnabled)
        {
            return;
        }

        bool showHint = false;
        bool showDetails = false;

        // Gamepad mode uses selection and the Tooltip action; mouse mode uses hover and the right
        // mouse button. The details only stay open while the button is held.
        if (InputManager.UsingGamepad)
        {
            if (isSelected)
            {
                // The timer uses scaled time, unlike the card animations, so the hint does not
                // appear while the time scale is 0.
                tooltipShowTimer += Time.deltaTime;
                if(tooltipShowTimer > Delay)
                {
                    ShowInputHint();
                    showHint = true;
                }
            }
            else
            {
                tooltipShowTimer = 0;
                HideInputHint();
            }

            bool gamepadButtonPressed = InputManager.GetButton(InputActions.Tooltip);
            if (isSelected && gamepadButtonPressed)
            {
                ShowDetails();
                showDetails = true;
            }
            else
            {
                HideDetails();
            }
        }
        else
        {
            if (mouseOver)
            {
                tooltipShowTimer += Time.deltaTime;
                if (tooltipShowTimer > Delay)
                {
                    ShowInputHint();
                    showHint = true;
                }
            }
            else
            {
                tooltipShowTimer = 0;
                HideInputHint();
            }

            bool mouseRightButtonPressed = InputManager.GetMouseButton(1);
            if (mouseOver && mouseRightButtonPressed)
            {
                ShowDetails();
                showDetails = true;
            }
            else
            {
                HideDetails();
            }
        }

        isActive = showHint || showDetails;

        if (isActive)
        {
            SetTooltipPosition();
        }
    }

    private void OnDisable()
    {
        tooltipShowTimer = 0;
        HideInputHint();
        HideDetails();
    }


    private void ShowDetails()
    {
        CreateTooltipObject();

        tooltipObject.ShowDetails(Card.Employee);
    }

    private void HideDetails()
    {
        if (tooltipObject != null)
        {
            tooltipObject.HideDetails(Card.Employee);
        }
    }

    private void ShowInputHint()
    {
        CreateTooltipObject();

        tooltipObject.ShowInputHint(Card.Employee);
    }

    private void HideInputHint()
    {
        if (tooltipObject != null)
        {
            tooltipObject.HideInputHint(Card.Employee);
        }
    }

    /// <summary>
    /// The tooltip is one static instance shared by every card. It is re-parented to this card's
    /// root each time, so it follows whichever canvas last asked for it.
    /// </summary>
    private void CreateTooltipObject()
    {
        if (tooltipObject == null)
        {
            tooltipObject = Instantiate(TooltipTemplate);
        }
        tooltipObject.transform.SetParent(transform.root, false);

        SetTooltipPosition();
    }

    /// <summary>
    /// The offset is measured from the card's top-left corner in its local rect, then scaled by the
    /// card's own local scale so it stays aligned on scaled cards.
    /// </summary>
    private void SetTooltipPosition()
    {
        float left = RectTransform.rect.xMin;
        float up = RectTransform.rect.yMax;

        tooltipObject.transform.position = transform.position;

        Vector3 offset = new Vector3(left + TooltipOffset.x, up + TooltipOffset.y, 0);
        offset.x *= transform.localScale.x;
        offset.y *= transform.localScale.y;

        tooltipObject.transform.localPosition += offset;
    }
}
