/*
 * A focus group for the call and message lists whose Activate and Deactivate set its IsActive
 * focus flag and the IsActivated animator bool together.
 */
using UnityEngine;

public class OldMapItemList : SimpleFocusGroup
{
    [SerializeField]
    private Animator Animator;

    static int IsActivatedHash = Animator.StringToHash("IsActivated");

    public void Activate()
    {
        IsActive = true;
        Animator.SetBool(IsActivatedHash, true);
    }

    public void Deactivate()
    {
        IsActive = false;
        Animator.SetBool(IsActivatedHash, false);
    }
}
