/*
 * Pressing F12 sends a simulated pointer click to the button, so the key opens the bug report just
 * as clicking it does.
 */
using UnityEngine;

public class BugReportButton : NoFocusButton
{
    public void Update()
    {
        if (Input.GetKeyDown("f12"))
        {
            Button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        }
    }
}
