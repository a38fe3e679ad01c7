using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Shows a video story scene by id: loads the scene from its story scene bundle, then opens this
/// player (the prefab of the same name in the StoryPlayers bundle), which fades over to the video,
/// plays it with its lines and calls back once it has faded out again.
/// </summary>
public class StorySceneVideoPlayer : GenericStoryScene<StorySceneVideoPlayer>
{
	[SerializeField]
	private VideoPlayer VideoPlayer;

	[SerializeField]
	private GameObject TextPanel;

	[SerializeField]
	private TextMeshProUGUI SpeakerText;

	[SerializeField]
	private TextMeshProUGUI Text;

	private static string nextSceneId;
	private static StorySceneVideoObject nextScene;

	private string sceneId;
	private StorySceneVideoObject scene;
	private bool paused;

	public static void Show(string sceneId, Action callback)
	{
		CoroutineScheduler.RunCoroutine(LoadStoryScene(sceneId, callback, prefab =>
		{
			nextSceneId = sceneId;
			nextScene = prefab.GetComponent<StorySceneVideoObject>();
			Show(AssetCategory.StoryPlayers, callback);
		}));
	}

	/// <summary>
	/// Plays a scene object that is already loaded, such as one placed in a test scene; no bundle
	/// is unloaded afterwards.
	/// </summary>
	public static void ShowTestScene(StorySceneVideoObject scene, Action callback)
	{
		nextSceneId = null;
		nextScene = scene;
		Show(AssetCategory.StoryPlayers, callback);
	}

	protected override void OnSceneOpened()
	{
		sceneId = nextSceneId;
		scene = nextScene;
		nextScene = null;
	}

	public override void Pause()
	{
		paused = true;
		VideoPlayer.Pause();
	}

	public override void Resume()
	{
		paused = false;
		VideoPlayer.Play();
	}

	protected override IEnumerator ShowCoroutine()
	{
		TextPanel.SetActive(false);
		VideoPlayer.clip = scene.Clip;
		VideoPlayer.Play();

		// The timeline is counted here while the player is not paused, so the lines keep to the
		// video. The scene ends when both the clip and the last action are over.
		float end = scene.Clip != null ? (float)scene.Clip.length : 0f;
		if (scene.Actions.Count > 0)
		{
			end = Mathf.Max(end, scene.Actions[scene.Actions.Count - 1].Time);
		}

		float time = 0f;
		int actionIndex = 0;
		int textIndex = 0;

		while (true)
		{
			while (actionIndex < scene.Actions.Count && scene.Actions[actionIndex].Time <= time)
			{
				var action = scene.Actions[actionIndex];
				switch (action.Action)
				{
					case StorySceneVideoActions.Text:
						textIndex++;
						ShowText(action, textIndex);
						break;
					case StorySceneVideoActions.HideText:
						TextPanel.SetActive(false);
						break;
					case StorySceneVideoActions.StartVibration:
						VibrationManager.PlayVibration(action.Vibration, action.Looping);
						break;
					case StorySceneVideoActions.StopVibration:
						VibrationManager.StopVibration();
						break;
				}
				actionIndex++;
			}

			if (time >= end)
			{
				break;
			}

			yield return null;
			if (!paused)
			{
				time += Time.unscaledDeltaTime;
			}
		}

		// A looping vibration must not outlast the scene.
		VibrationManager.StopVibration();
		TextPanel.SetActive(false);
	}

	protected override void CleanUp()
	{
		VideoPlayer.Stop();
		VideoPlayer.clip = null;
		if (sceneId != null)
		{
			GameAssetBundleManager.UnloadStoryScene(sceneId);
		}
	}

	/// <summary>
	/// Lines are numbered from 1 in the scene, as the ids Id_n of the story scene database and of
	/// the texts. The database's speaker and the localized line come first; the action's own
	/// speaker and text stand in where those have none.
	/// </summary>
	private void ShowText(StorySceneVideoAction action, int textIndex)
	{
		var speaker = StorySceneDatabase.Instance.GetSpeaker(scene.Id, textIndex) ?? action.Speaker;
		var textId = scene.Id + "_" + textIndex;

		SpeakerText.text = speaker.GetText();
		Text.text = TextDatabase.HasLocalization(textId) ? TextDatabase.Localize(textId) : action.Text;
		TextPanel.SetActive(true);
	}
}
