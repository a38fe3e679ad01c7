/*
 * A base button with a hook that subclasses override to react when it is shown.
 */
using UnityEngine;

public class TopButtonsBase : NoFocusButton
{
    public virtual void OnButtonShow() { }
}
