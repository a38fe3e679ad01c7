/*
 * Serializable data for one timed step of a video story scene.
 */
using System;

[Serializable]
public class StorySceneVideoAction
{
	public float Time;
	public StorySceneVideoActions Action;
	public StorySceneCharacters Speaker;
	public string Text;
	public bool Looping;
	public VibrationTypes Vibration = VibrationTypes.SmallHit;
}
