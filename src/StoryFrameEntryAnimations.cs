/// <summary>
/// Story frame entry animations, with Fade as the default value 0.
/// </summary>
public enum StoryFrameEntryAnimations
{
	Fade,
	Vertical,
	Horizontal,
	Dissolve
}
