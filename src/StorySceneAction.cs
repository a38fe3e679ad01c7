/*
 * Serializable data for one timed step of a story scene: the action kind plus the speaker text,
 * frame, animation and vibration settings it may use.
 */
using System;

[Serializable]
public class StorySceneAction
{
	public float Time;
	public StorySceneActions Action;
	
	public StorySceneCharacters Speaker;
	public string Text;

	public int Frame;
	public StoryFrameEntryAnimations EntryAnimation;
	public StoryFrameAnimationTypes Animation;
	public bool Looping;
	public float AnimationMultiplier = 1;
	public float FadeSpeed = 0.5f;

	public VibrationTypes Vibration = VibrationTypes.SmallHit;
}
