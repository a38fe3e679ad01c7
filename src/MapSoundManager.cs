/*
 * Turns game events into map sounds. Each static handler first checks for a live instance. Crime
 * and investigation events play a radio clip and the event clip together on the call source. Cop
 * departures and arrivals pass their clip arrays to SoundUtility on the general source, throttled
 * to one per half second each. Start fades the city ambience in once the screen fade ends, and
 * Update advances the throttle timers and stops the ambience while a day-zero story scene is
 * shown.
 */
using UnityEngine;

/// <summary>
/// Map-layer audio reached through static entry points; every static call does nothing while no
/// instance is alive.
/// </summary>
public class MapSoundManager : MonoBehaviour
{
	[SerializeField]
	private AudioSource CitySound;

	[SerializeField]
	private AudioSource AudioSource;

	[SerializeField]
	private AudioSource CallAudioSource;

	[SerializeField]
	private AudioClip[] DepartureSounds;

	[SerializeField]
	private AudioClip[] ArrivalSounds;

	[SerializeField]
	private AudioClip RadioSound;

	[SerializeField]
	private AudioClip[] TextQuestSounds;

	private static MapSoundManager instance;

	private float timeSinceLastDeparture;

	private float timeSinceLastArrival;

	public static void OnCrimeInProgress(Assignment call)
	{
		// Assignments that aren't a Crime are ignored, and the type test makes the cast below
		// valid.
		if (!(instance == null) && call is Crime)
		{
			PlayCallSound(CrimeDatabase.GetInProgressSound(((Crime)call).CrimeType));
		}
	}

	public static void OnInvestigation(InvestigationAssignment investigation)
	{
		if (!(instance == null))
		{
			PlayCallSound(GameAssetBundleManager.Load<AudioClip>(AssetCategory.Sounds, "Investigation"));
		}
	}

	public static void OnTextQuest()
	{
	}

	public static void OnCrimeFinished(Crime crime)
	{
		if (!(instance == null))
		{
			PlayCallSound(CrimeDatabase.GetCompleteSound(crime.CrimeType));
		}
	}

	public static void OnCopsDeparted()
	{
		if (!(instance == null))
		{
			instance.PlayCopsDepartureSound();
		}
	}

	public static void OnCopsArrived()
	{
		if (!(instance == null))
		{
			instance.PlayCopsArrivalSound();
		}
	}

	/// <summary>
	/// Callers have already checked the instance. A null clip from the lookup skips both one-shots,
	/// so the radio clip never plays alone. PlayOneShot doesn't cut off earlier one-shots, so the
	/// radio clip and the event clip start in the same frame and overlap.
	/// </summary>
	private static void PlayCallSound(AudioClip sound)
	{
		if (!(sound == null))
		{
			instance.CallAudioSource.PlayOneShot(instance.RadioSound);
			instance.CallAudioSource.PlayOneShot(sound);
		}
	}

	private void PlayCopsDepartureSound()
	{
		// A departure within 0.5 s of the last one that played is dropped, and the timer resets
		// only when a sound plays. Example: calls at 0.6, 0.9 and 1.2 s after init play at 0.6 and
		// 1.2. The timer starts at zero and only advances once the game is initialized, so calls
		// in the first half second are dropped.
		if (!(timeSinceLastDeparture < 0.5f))
		{
			timeSinceLastDeparture = 0f;
			SoundUtility.PlayOneShot(DepartureSounds, AudioSource);
		}
	}

	private void PlayCopsArrivalSound()
	{
		if (!(timeSinceLastArrival < 0.5f))
		{
			timeSinceLastArrival = 0f;
			SoundUtility.PlayOneShot(ArrivalSounds, AudioSource);
		}
	}

	private void Awake()
	{
		// Static calls use the most recently awakened instance.
		instance = this;
	}

	private System.Collections.IEnumerator Start()
	{
		if (!CitySound)
		{
			yield break;
		}
		// Day 0 uses a quieter target of 0.2 and swaps the clip for the wind sound. Other days
		// keep the assigned clip at 0.5.
		float target = ((GameManager.State.Day == 0) ? 0.2f : 0.5f);
		if (GameManager.State.Day == 0)
		{
			CitySound.clip = GameAssetBundleManager.Load<AudioClip>(AssetCategory.Sounds, "Wind");
		}
		CitySound.Play();
		CitySound.volume = 0f;
		// The ambience starts muted and only rises after the fade. It climbs by one unit per
		// second, so reaching 0.5 takes about half a second. The final assignment removes the last
		// frame's overshoot.
		yield return new WaitWhile(() => ScreenFade.IsFading);
		while (CitySound.volume < target)
		{
			yield return null;
			CitySound.volume += Time.deltaTime;
		}
		CitySound.volume = target;
	}

	private void Update()
	{
		if (GameManager.GameInitialized)
		{
			timeSinceLastDeparture += Time.deltaTime;
			timeSinceLastArrival += Time.deltaTime;
			// The ambience is only stopped here and is not restarted by this class.
			if (GameManager.State.Day == 0 && BaseStoryScene.AnyStoryVisible && CitySound.isPlaying)
			{
				CitySound.Stop();
			}
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
