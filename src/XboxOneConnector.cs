/*
 * On Xbox One, tracks the loaded scene's name and picks a presence id from game state; on any
 * other platform it deactivates its GameObject in Awake. Each scene load records the name and asks
 * PresenceManager to refresh presence.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class XboxOneConnector : MonoBehaviour, IPresenceService
{
	private void Awake()
	{
		if (Application.platform != RuntimePlatform.XboxOne)
		{
			gameObject.SetActive(false);
		}
		else
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
			Initialize();
		}
	}

	/// <summary>
	/// Starts as Startup, so presence reads MainMenu before any scene-loaded event.
	/// </summary>
	private static String currentScenename = "Startup";

	private void Update()
	{
	}

	public static Boolean IsConstrained
	{
		get { return false; }
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		currentScenename = scene.name;
		PresenceManager.UpdatePresence();
	}

	void IPresenceService.UpdatePresence()
	{
		// Checks run in priority order: no user (-1) sets nothing, a story or old map beats
		// tactics, and tactics beats the scene name.
		if (XboxOneUserManager.UserId == -1)
		{
			return;
		}
		if (BaseStoryScene.AnyStoryVisible || OldMapManager.IsBeingPlayed)
		{
			SetPresenceText("WatchingCutscene");
			return;
		}
		if (Battle.IsInTacticsMode)
		{
			SetPresenceText("Tactics");
			return;
		}
		switch (currentScenename)
		{
		case "Startup":
		case "SplashScreen":
		case "MainMenu":
			SetPresenceText("MainMenu");
			break;
		default:
			SetPresenceText("ManagingPolice");
			break;
		}
	}

	private static void SetPresenceText(String presenceId)
	{
	}

	private void Initialize()
	{
	}
}
