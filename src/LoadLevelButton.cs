/*
 * A button that fades the screen out and then loads a scene. Loading is done in one of three ways:
 * a preload started 0.1 s after the button appears, an async load begun on click, or a plain
 * synchronous load after the fade. In both async cases scene activation is held back until the
 * fade finishes. The clicked flag blocks repeat clicks until any scene finishes loading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadLevelButton : NoFocusButton
{
	private float time;

	[SerializeField]
	private string LevelName;

	[SerializeField]
	private bool LoadAsync = true;

	[SerializeField]
	private bool PreloadLevel;

	private AsyncOperation preloadOperation;

	private string preloadedLevelName;

	private bool clicked;

	private AsyncOperation async;

	/// <summary>
	/// Runs every frame, but StartPreloading only creates the operation once.
	/// </summary>
	protected virtual void Update()
	{
		time += Time.deltaTime;
		if (PreloadLevel && time > 0.1f)
		{
			StartPreloading();
		}
	}

	private void StartPreloading()
	{
		if (preloadOperation == null)
		{
			preloadOperation = SceneManager.LoadSceneAsync(LevelName);
			preloadedLevelName = LevelName;
			// Holds the preloaded scene from activating until the fade callback releases it.
			preloadOperation.allowSceneActivation = false;
			preloadOperation.priority = 1;
			Debug.Log("Starting to preload level: " + LevelName);
		}
	}

	/// <summary>
	/// Replaces the serialized level name permanently before loading.
	/// </summary>
	public void OnClick(string overrideLevelName)
	{
		LevelName = overrideLevelName;
		DoClick();
	}

	protected override void OnClick()
	{
		DoClick();
	}

	private void DoClick()
	{
		if (clicked)
		{
			return;
		}
		clicked = true;
		if (PreloadLevel)
		{
			StartPreloading();
			ScreenFade.FadeOut(delegate
			{
				JustBeforeLoadLevel();
				// If LevelName was changed after preloading began, the preloaded scene is still
				// activated, and once it completes the requested scene is loaded over it.
				if (preloadedLevelName != LevelName)
				{
					string levelToLoad = LevelName;
					preloadOperation.completed += delegate
					{
						SceneManager.LoadScene(levelToLoad);
					};
				}
				preloadOperation.allowSceneActivation = true;
			});
		}
		else if (LoadAsync)
		{
			async = SceneManager.LoadSceneAsync(LevelName);
			async.allowSceneActivation = false;
			async.priority = 1;
			ScreenFade.FadeOut(delegate
			{
				JustBeforeLoadLevel();
				async.allowSceneActivation = true;
			});
		}
		else
		{
			ScreenFade.FadeOut(delegate
			{
				JustBeforeLoadLevel();
				SceneManager.LoadScene(LevelName);
			});
		}
	}

	protected virtual void JustBeforeLoadLevel()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		SceneManager.sceneLoaded += SceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneLoaded;
	}

	/// <summary>
	/// Any scene load resets the guard, including loads not started by this button.
	/// </summary>
	private void SceneLoaded(Scene scene, LoadSceneMode mode)
	{
		clicked = false;
	}
}
