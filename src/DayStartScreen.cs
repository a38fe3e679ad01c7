/*
 * Drives the screen shown at the start of each day. It shows the day counter, waits for submit or
 * a click, checks two game-over conditions, then fades out and plays any story scenes tied to the
 * current day before loading the shift level. When AfterColdOpen is set, it instead plays the
 * opening scene chain and the interrogation, ending in a new game on the map level. On day 40 the
 * chain ends in the credits coroutine, which follows the music position and then returns to the
 * main menu.
 */
using System;
using System.Collections;
using UnityEngine;

public class DayStartScreen : PriorityFocusGroup
{
	public override UIElementPriority Priority => UIElementPriority.Default;

	[SerializeField]
	private DayCounter DayCounter;
	[SerializeField]
	private GameOverWindow GameOverWindowPrefab;

	/// <summary>
	/// Set only by the day counter's completion callback, so input is ignored until the counter has
	/// finished.
	/// </summary>
	private bool canContinue;
	/// <summary>
	/// Latch that stops Update from calling Continue again on later frames while the button is
	/// still held.
	/// </summary>
	private bool continuing;
	/// <summary>
	/// Signal from the interrogation chain to PlayScene4Music that the looping track should fade
	/// out.
	/// </summary>
	private bool stopScene4Music;

	/// <summary>
	/// Static so it can be set before this screen loads. It is read in Awake, Start and LoadLevel,
	/// and cleared in OnDestroy and at the end of the interrogation chain.
	/// </summary>
	public static bool AfterColdOpen { get; set; }

	private void Awake()
	{
		// A new day is initialized only outside the cold open, because that path calls
		// GameManager.NewGame itself at its end.
		if (!AfterColdOpen)
		{
			GameManager.InitializeNewDay();
		}

		CustomCursor.FadeOut();
		WindowManager.OnFocusGroupOpened(this);
	}

	private void Start()
	{
		// With cold-open progress already saved, the story scenes start at once and the day
		// counter is skipped. Otherwise the counter runs and its callback enables input.
		if (AfterColdOpen && GameManager.GameSave.DayZero.HasProgress)
		{
			DoStartStoryScenes();
		}
		else
		{
			ScreenFade.FadeIn();
			DayCounter.Show(() => canContinue = true);
		}
	}

	private void Update()
	{
		if (continuing)
		{
			return;
		}

		if (HasFocus && canContinue)
		{
			// GetButton reports a held button, so it is the continuing latch above that keeps this
			// to a single call.
			if (InputManager.GetButton(InputActions.Submit) || InputManager.GetMouseButtonDown(0))
			{
				continuing = true;
				Continue();
			}
		}
	}

	private void OnDestroy()
	{
		WindowManager.OnFocusGroupClosed(this);
		// Reset so the next load of this screen runs the normal day flow.
		AfterColdOpen = false;
	}

	private void Continue()
	{
		CustomCursor.FadeIn();

		// Game-over checks run in priority order: an unpaid fry wins over three or more losing
		// days in a row. For example, LosingTabsDaysInARow of 2 falls through to LoadLevel.
		if (GameManager.State.Jack.FryIsUnpaid)
		{
			BaseWindowSingleton<GameOverWindow>.Instance.Show(TextDatabase.Localize("GameOverFryTitle"), TextDatabase.Localize("GameOverFryDescription"), true);
		}
		else if (GameManager.State.Jack.LosingTabsDaysInARow >= 3)
		{
			BaseWindowSingleton<GameOverWindow>.Instance.Show(TextDatabase.Localize("GameOverTabsTitle"), TextDatabase.Localize("GameOverTabsDescription"), true);
		}
		else
		{
			LoadLevel();
		}
	}

	private void PutOnMainCanvas(Transform obj)
	{
		obj.gameObject.SetActive(true);
		obj.SetParent(transform);
		obj.SetAsFirstSibling();

		obj.localScale = Vector3.one;
		obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
	}

	private void LoadLevel()
	{
		continuing = true;

		string level = "ShiftStart";

		// Story scenes and the level load start only in the callback, after the fade-out
		// completes.
		ScreenFade.FadeOut(() =>
		{
			if (AfterColdOpen)
			{
				DoStartStoryScenes();
			}
			else
			{
				DoStoryScenes(() =>
				{
					GameLevelManager.LoadLevel(level);
				});
			}
		});
	}

	/// <summary>
	/// Picks the scene chain for GameManager.State.Day; days with no entry call callback directly,
	/// so the level loads with no scene. Day 40 never calls callback and ends in the credits
	/// instead of the shift level.
	/// </summary>
	private void DoStoryScenes(Action callback)
	{
		if (GameManager.State.Day == 1)
		{
			StorySceneObjectPlayer.Show("S10", callback);
		}
		else if (GameManager.State.Day == 2)
		{
			StorySceneObjectPlayer.Show("S11", () =>
			{
				// The achievement is unlocked after the scene and before callback continues to the
				// level.
				AchievementsManager.UnlockAchievement(Achievements.ANewBroom);
				callback();
			});
		}
		else if (GameManager.State.Day == 3)
		{
			StorySceneObjectPlayer.Show("S12", callback);
		}
		else if (GameManager.State.Day == 5)
		{
			StorySceneObjectPlayer.Show("SL-A", () => EmmaInterrogation.Show(callback));
		}
		else if (GameManager.State.Day == 8)
		{
			StorySceneObjectPlayer.Show("SL-B", callback);
		}
		else if (GameManager.State.Day == 10)
		{
			StorySceneObjectPlayer.Show("S16p1", () => ComputerScene.Show(() => StorySceneObjectPlayer.Show("S16p2", callback)));
		}
		else if (GameManager.State.Day == 12)
		{
			StorySceneObjectPlayer.Show("S17-1", callback);
		}
		else if (GameManager.State.Day == 17)
		{
			StorySceneObjectPlayer.Show("SL-D", callback);
		}
		else if (GameManager.State.Day == 19)
		{
			StorySceneObjectPlayer.Show("S20-1", () => BaseWindowSingleton<InvestigationScreen>.Instance.ShowFakeInvestigation("INV0010", callback));
		}
		else if (GameManager.State.Day == 23)
		{
			StorySceneObjectPlayer.Show("S21", callback);
		}
		else if (GameManager.State.Day == 24)
		{
			StorySceneObjectPlayer.Show("S22", callback);
		}
		else if (GameManager.State.Day == 30)
		{
			StorySceneObjectPlayer.Show("S26", callback);
		}
		else if (GameManager.State.Day == 38)
		{
			StorySceneObjectPlayer.Show("S35-2", callback);
		}
		else if (GameManager.State.Day == 40)
		{
			// The fade is set to white for the final scenes; ShowCredits sets it back to black
			// before the main menu loads.
			ScreenFade.SetFadeColor(Color.white);
			StorySceneObjectPlayer.Show("S40", () => StorySceneVideoPlayer.Show("S41", () => StartCoroutine(ShowCredits())));
		}
		else
		{
			callback();
		}
	}

	/// <summary>
	/// When ReachedInterrogation is saved, the opening scene chain is skipped and play resumes at
	/// the interrogation.
	/// </summary>
	private void DoStartStoryScenes()
	{
		if (GameManager.GameSave.DayZero.ReachedInterrogation)
		{
			DoInterrogation();
		}
		else
		{
			StorySceneVideoPlayer.Show("S01", () => StorySceneObjectPlayer.Show("S02", () => StorySceneObjectPlayer.Show("S03-1", () =>
			{
				// The flag is set and saved before the interrogation, so a reload resumes there
				// instead of replaying the opening scenes.
				GameManager.GameSave.DayZero.ReachedInterrogation = true;
				GameLevelManager.SaveGame(true, false, () =>
				{
					DoInterrogation();
				});
			})));
		}
	}

	private void DoInterrogation()
	{
		CustomCursor.IsVisible = true;

		BaseWindowSingleton<GangInterrogationScreen>.Instance.ShowTieInterrogation(() => StorySceneObjectPlayer.Show("S03-2", () => StorySceneVideoPlayer.Show("S04-1", () => StorySceneObjectPlayer.Show("S04-1a", () =>
		{
			// The music coroutine waits four seconds before playing; stopScene4Music, set later in
			// this chain, makes it fade out.
			StartCoroutine(PlayScene4Music());

			StorySceneObjectPlayer.Show("S04-1Bp1", () => LetterToChildren.Show(() => StorySceneObjectPlayer.Show("S04-1Bp2", () =>
			{
				stopScene4Music = true;

				StorySceneObjectPlayer.Show("S04-2", () =>
				{
					// The cold open closes with a new game and the map level, and the static flag
					// is cleared so later day screens run normally.
					GameManager.NewGame();
					GameLevelManager.LoadLevel("Map");
					AfterColdOpen = false;
				});
			})));
		}))));
	}

	private IEnumerator PlayScene4Music()
	{
		AssetBundleLoadAssetOperation music = GameAssetBundleManager.LoadAsync<AudioClip>(AssetCategory.Music, "JacksLetter (Miroirs - II Oiseaux Tristes)");

		yield return new WaitForSeconds(4);

		// Cleared before playback so that only a set made later in the chain stops the track.
		stopScene4Music = false;
		AudioSource audioSource = SoundEffectManager.PlaySound(music.asset as AudioClip, true);
		// Routes the looping clip through the music mixer channel rather than the sound effect
		// output.
		audioSource.outputAudioMixerGroup = MusicManager.Instance.MusicChannel;

		yield return new WaitUntil(() => stopScene4Music);

		SoundEffectManager.FadeOut(audioSource);
	}

	private IEnumerator ShowCredits()
	{
		DayCounter.gameObject.SetActive(false);

		AssetBundleLoadAssetOperation request = GameAssetBundleManager.LoadAsync<GameObject>(AssetCategory.UI, "Credits");
		// Waits for the asset load to finish before the prefab is instantiated.
		yield return request;

		Credits credits = Instantiate(request.asset as GameObject).GetComponent<Credits>();
		credits.Initialize();

		MusicManager.Instance.Play("Credits (Careless Love)");
		// Waits until the music is playing, so the Position values read below come from the track.
		yield return new WaitUntil(() => MusicManager.Instance.IsPlaying);

		ScreenFade.FadeIn();
		CustomCursor.FadeOut();

		float previousPos = 0;
		while (true)
		{
			float pos = MusicManager.Instance.Position;
			// A position lower than the last one is ignored, so the credits never move backwards.
			// For example, a read of 0.5 after 0.6 leaves them at 0.6.
			if (pos >= previousPos)
			{
				credits.SetPosition(pos);
				previousPos = pos;

				// The loop ends only once the position has passed 0.99 and the music has stopped;
				// neither condition alone is enough.
				if (pos > 0.99f && !MusicManager.Instance.IsPlaying)
				{
					break;
				}
			}

			yield return null;
		}

		StorySceneObjectPlayer.Show("SZ", () =>
		{
			ScreenFade.SetFadeColor(Color.black);
			// After the closing scene, the game-over state is applied and the main menu loads.
			GameManager.GameOver();
			CustomCursor.FadeIn();

			GameLevelManager.LoadLevel("MainMenu");
		});
	}
}
