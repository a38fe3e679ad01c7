/*
 * A map pin for the call that selects and deselects the call list button on pointer enter and
 * exit, matching how OldMapCallListItem drives the pin. Exit plays the pin's leave animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OldMapPin : NoFocusButton, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Button CallListItem;

    [SerializeField]
    private Animator Animator;

    public void Exit()
    {
        Animator.SetTrigger("Exit");
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        CallListItem.OnSelect(null);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        CallListItem.OnDeselect(null);
    }
}
