using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a frame-based story scene by id: loads the scene from its story scene bundle, then opens
/// this player (the prefab of the same name in the StoryPlayers bundle), which fades over to the
/// scene, plays it and calls back once it has faded out again.
/// </summary>
public class StorySceneObjectPlayer : GenericStoryScene<StorySceneObjectPlayer>
{
	/// <summary>
	/// The loaded scene is placed under this.
	/// </summary>
	[SerializeField]
	private Transform SceneRoot;

	private static string nextSceneId;
	private static GameObject nextScenePrefab;

	private string sceneId;
	private StorySceneObject scene;

	public static void Show(string sceneId, Action callback)
	{
		CoroutineScheduler.RunCoroutine(LoadStoryScene(sceneId, callback, prefab =>
		{
			nextSceneId = sceneId;
			nextScenePrefab = prefab;
			Show(AssetCategory.StoryPlayers, callback);
		}));
	}

	protected override void OnSceneOpened()
	{
		sceneId = nextSceneId;
		// The player is still inactive here, so the scene wakes when the player is shown.
		scene = Instantiate(nextScenePrefab, SceneRoot, false).GetComponent<StorySceneObject>();
		nextScenePrefab = null;
	}

	protected override IEnumerator ShowCoroutine()
	{
		scene.Play(false);
		yield return new WaitWhile(() => scene.IsPlaying);
	}

	protected override void CleanUp()
	{
		GameAssetBundleManager.UnloadStoryScene(sceneId);
	}
}
