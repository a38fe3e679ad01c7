/*
 * A window event delegate, and window layers numbered like the first nine UIElementPriority
 * entries.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public delegate void WindowEvent();

public enum WindowsLayers
{
    None,
    Map,
    Dispatch,
    Default,
    Affairs,
    Top,
    Overlay,
    OverlayTop,
    ExtraLayer
}
