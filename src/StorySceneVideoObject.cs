using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// A video story scene: the clip and the lines spoken over it, on a timeline of actions. Its
/// prefab is the asset named Id in the story scene bundle of that id; StorySceneVideoPlayer plays
/// it.
/// </summary>
public class StorySceneVideoObject : MonoBehaviour
{
	public string Id;

	public VideoClip Clip;

	/// <summary>
	/// Run in list order, each when the video time reaches its Time.
	/// </summary>
	public List<StorySceneVideoAction> Actions = new List<StorySceneVideoAction>();
}
