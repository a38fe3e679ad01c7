/*
 * Hold-to-activate button. While held, fill rises by FillSpeed per second, and otherwise it
 * drains; it is clamped to 0..1 and drawn as the overlay's fill amount, so with FillSpeed 1 a full
 * hold takes one second. On reaching 1 it invokes OnActivated once, plays a click and stops
 * updating until OnEnable resets it. Pointer events and direct OnButtonDown/OnButtonUp calls set
 * the same holding flag.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class FillButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] UnityEngine.UI.Button Button;
    [SerializeField] Image FillOverlay;
    [SerializeField] float FillSpeed = 1;
    [SerializeField] UnityEvent OnActivated;

    bool holding;
    bool wasHolding;
    float fill;
    bool activated;

    void Reset()
    {
        Button = GetComponent<UnityEngine.UI.Button>();
    }

    void Update()
    {
        if (activated)
            return;

        // A button that is not interactable freezes the fill where it is.
        if (Button != null && !Button.IsInteractable())
            return;

        if (!holding)
        {
            fill -= Time.deltaTime * FillSpeed;
        }
        else
        {
            fill += Time.deltaTime * FillSpeed;
        }

        fill = Mathf.Clamp01(fill);
        FillOverlay.fillAmount = fill;

        // Plays the select sound only on the frame when holding starts.
        if (holding && !wasHolding)
        {
            SoundEffectManager.PlaySound("Select", true, true);
        }

        if (fill == 1)
        {
            OnActivated.Invoke();
            activated = true;
            fill = 1;

            SoundEffectManager.PlaySound("Click", true, true);
        }

        wasHolding = holding;
    }

    public void OnButtonDown()
    {
        holding = true;
    }

    public void OnButtonUp()
    {
        holding = false;
    }

    void OnEnable()
    {
        fill = 0;
        activated = false;
        holding = false;
        wasHolding = false;
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        OnButtonDown();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        OnButtonUp();
    }
}
