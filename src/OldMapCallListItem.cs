/*
 * A list entry for the incoming call that passes its selection and deselection on to the map pin
 * button, and plays an exit animation when OldMapManager starts the route.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OldMapCallListItem : ListUIItem
{
    [SerializeField]
    private Button Pin;

    [SerializeField]
    private Animator Animator;

    public void Exit()
    {
        Animator.SetTrigger("Exit");    
    }

    protected override void OnSelect()
    {
        Pin.OnSelect(null);
    }

    protected override void OnDeselect()
    {
        Pin.OnDeselect(null);
    }
}
