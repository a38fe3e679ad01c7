/// <summary>
/// Story frame animations: none, two zooms and four pans, with None at 0.
/// </summary>
public enum StoryFrameAnimationTypes
{
    None,
    ZoomIn,
    ZoomOut,
    PanLeft,
    PanRight,
    PanUp,
    PanDown
}
