using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A frame-based story scene: comic pages of frames and the lines spoken over them, played on a
/// timeline of actions. Its prefab is the asset named Id in the story scene bundle of that id; the
/// StorySceneObjectPlayer shows it, and SceneTester can play one placed in a scene.
/// </summary>
public class StorySceneObject : MonoBehaviour
{
	public string Id;

	/// <summary>
	/// Run in list order, each when the scene time reaches its Time; the scene ends at the last
	/// one.
	/// </summary>
	[SerializeField]
	private List<StorySceneAction> Actions = new List<StorySceneAction>();

	/// <summary>
	/// NextFrame shows the next variation of Frames[action.Frame].
	/// </summary>
	[SerializeField]
	private List<StorySceneFrameWithVariations> Frames = new List<StorySceneFrameWithVariations>();

	[SerializeField]
	private Texture MaskTexture;

	[SerializeField]
	private GameObject TextPanel;

	[SerializeField]
	private TextMeshProUGUI SpeakerText;

	[SerializeField]
	private TextMeshProUGUI Text;

	private List<StorySceneFrameWithVariations> pageFrames = new List<StorySceneFrameWithVariations>();

	public bool IsPlaying { get; private set; }

	/// <summary>
	/// Plays the scene from its start. Standalone is a scene played where it stands, with no player
	/// to take it down: it hides itself at the end. In the player it stays until the player's fade
	/// has covered it.
	/// </summary>
	public void Play(bool standalone)
	{
		IsPlaying = true;
		gameObject.SetActive(true);
		StartCoroutine(PlayCoroutine(standalone));
	}

	private IEnumerator PlayCoroutine(bool standalone)
	{
		TextPanel.SetActive(false);
		pageFrames.Clear();

		// A frame's image animation runs from the time the frame is first shown (a Dissolve
		// variation continues it) to the end of its page.
		var frameStartTimes = new float[Frames.Count];
		float time = 0f;
		int textIndex = 0;

		for (int i = 0; i < Actions.Count; i++)
		{
			var action = Actions[i];
			while (time < action.Time)
			{
				yield return null;
				// Scaled time, so the scene halts while the game is paused.
				time += Time.deltaTime;
			}

			switch (action.Action)
			{
				case StorySceneActions.Text:
					textIndex++;
					ShowText(action, textIndex);
					break;
				case StorySceneActions.HideText:
					TextPanel.SetActive(false);
					break;
				case StorySceneActions.NextFrame:
					var frame = Frames[action.Frame];
					if (!pageFrames.Contains(frame))
					{
						pageFrames.Add(frame);
						frameStartTimes[action.Frame] = action.Time;
					}
					else if (action.EntryAnimation != StoryFrameEntryAnimations.Dissolve)
					{
						frameStartTimes[action.Frame] = action.Time;
					}
					float duration = GetPageEndTime(i) - frameStartTimes[action.Frame];
					frame.ShowNextVariation(action.Time, duration, action.EntryAnimation, action.Animation, MaskTexture, action.AnimationMultiplier, action.FadeSpeed);
					break;
				case StorySceneActions.NextPage:
					for (int j = 0; j < pageFrames.Count; j++)
					{
						pageFrames[j].Hide(action.EntryAnimation, action.FadeSpeed);
					}
					pageFrames.Clear();
					break;
				case StorySceneActions.StartVibration:
					VibrationManager.PlayVibration(action.Vibration, action.Looping);
					break;
				case StorySceneActions.StopVibration:
					VibrationManager.StopVibration();
					break;
			}
		}

		// A looping vibration must not outlast the scene.
		VibrationManager.StopVibration();
		TextPanel.SetActive(false);
		IsPlaying = false;

		if (standalone)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Lines are numbered from 1 in the scene, as the ids Id_n of the story scene database and of
	/// the texts. The database's speaker and the localized line come first; the action's own
	/// speaker and text stand in where those have none.
	/// </summary>
	private void ShowText(StorySceneAction action, int textIndex)
	{
		var speaker = StorySceneDatabase.Instance.GetSpeaker(Id, textIndex) ?? action.Speaker;
		var textId = Id + "_" + textIndex;

		SpeakerText.text = speaker.GetText();
		Text.text = TextDatabase.HasLocalization(textId) ? TextDatabase.Localize(textId) : action.Text;
		TextPanel.SetActive(true);
	}

	/// <summary>
	/// The time of the next NextPage after the action at index, or of the last action.
	/// </summary>
	private float GetPageEndTime(int index)
	{
		for (int i = index + 1; i < Actions.Count; i++)
		{
			if (Actions[i].Action == StorySceneActions.NextPage)
			{
				return Actions[i].Time;
			}
		}

		return Actions[Actions.Count - 1].Time;
	}
}
