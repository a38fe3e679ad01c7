/// <summary>
/// UI priority levels, numbered from None at 0 to SystemFullScreenMessage at 13.
/// </summary>
public enum UIElementPriority
{
    None,
    Map,
    Dispatch,
    Default,
    Affairs,
    Top,
    Overlay,
    OverlayTop,
    ExtraLayer,
    ExclusiveFocusHolder,
    StoryScenes,
    PauseMenu,
    DebugOverlay,
    SystemFullScreenMessage
}
