using UnityEngine;

/// <summary>
/// The debug overlay. While it is shown, the map lists and the UI buttons' input actions stand
/// aside.
/// </summary>
public class DebugOverlay : MonoBehaviour
{
    public static bool IsVisible { get; private set; }

    private void OnEnable()
    {
        IsVisible = true;
    }

    private void OnDisable()
    {
        IsVisible = false;
    }
}
