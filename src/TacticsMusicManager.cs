/*
 * Plays battle music for a Battle. Prep music starts once the battle is initialized and no window
 * is open. When the alarm is raised, it crossfades to alert music over about one second, and when
 * the game ends both tracks fade out more slowly. Start runs the music as a coroutine, Update
 * polls for the end of the game, and StopMusic cancels Start before fading.
 */
using System.Collections;
using UnityEngine;

public class TacticsMusicManager : MonoBehaviour
{
	[SerializeField]
	private Battle Battle;

	[SerializeField]
	private AudioSource AudioSource;

	[SerializeField]
	private string PrepStateMusic = "TacticsPrepState (Animal Horror)";

	[SerializeField]
	private string AlertStateMusic = "TacticsAlertState (Temporary Suicide)";

	private float originalVolume;

	private AudioSource alertSouce;

	private bool stoppingMusic;

	/// <summary>
	/// The flag makes this run only once; StopAllCoroutines halts Start, including a crossfade in
	/// progress, so the two can't both change the volume.
	/// </summary>
	public void StopMusic()
	{
		if (!this.stoppingMusic)
		{
			this.stoppingMusic = true;
			this.StopAllCoroutines();
			this.StartCoroutine(this.StopCoroutine());
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; it wires the Battle
	/// and an AudioSource on this object, adding a source if there is none.
	/// </summary>
	private void Reset()
	{
		this.Battle = base.GetComponent<Battle>();
		this.AudioSource = base.GetComponent<AudioSource>();
		if (this.AudioSource == null)
		{
			this.AudioSource = base.gameObject.AddComponent<AudioSource>();
		}
		this.AudioSource.playOnAwake = false;
		this.AudioSource.loop = true;
	}

	private IEnumerator Start()
	{
		this.originalVolume = 0.3f;
		this.AudioSource.volume = this.originalVolume;
		this.AudioSource.loop = true;
		if (string.IsNullOrEmpty(this.PrepStateMusic))
		{
			yield break;
		}
		yield return GameAssetBundleManager.WaitWhileLoading();
		AssetBundleLoadAssetOperation prepClipOperation;
		// For this one mission ID, the alert track is used as the prep music.
		if (GameManager.State.Tactics.Id == "TACTICS0004")
		{
			prepClipOperation = GameAssetBundleManager.LoadAsync<AudioClip>(AssetCategory.Music, this.AlertStateMusic);
		}
		else
		{
			prepClipOperation = GameAssetBundleManager.LoadAsync<AudioClip>(AssetCategory.Music, this.PrepStateMusic);
		}
		yield return new WaitForSeconds(0.5f);
		// Loading has already started, so the clip can finish while these waits run.
		yield return new WaitWhile(() => WindowManager.AnyWindowOpen || !Battle.Initialized);
		yield return prepClipOperation;
		AudioClip prepClip = prepClipOperation.asset as AudioClip;
		this.AudioSource.clip = prepClip;
		this.AudioSource.Play();
		if (string.IsNullOrEmpty(this.AlertStateMusic))
		{
			yield break;
		}
		yield return GameAssetBundleManager.WaitWhileLoading();
		// Starts loading the alert track now so it is ready when the alarm is raised.
		AssetBundleLoadAssetOperation alertClipOperation = GameAssetBundleManager.LoadAsync<AudioClip>(AssetCategory.Music, this.AlertStateMusic);
		yield return new WaitUntil(() => Battle != null && Battle.PhaseController.AlarmIsRaised);
		yield return alertClipOperation;
		AudioClip alertClip = alertClipOperation.asset as AudioClip;
		this.alertSouce = this.gameObject.AddComponent<AudioSource>();
		this.alertSouce.playOnAwake = false;
		this.alertSouce.loop = true;
		this.alertSouce.outputAudioMixerGroup = this.AudioSource.outputAudioMixerGroup;
		this.alertSouce.clip = alertClip;
		this.alertSouce.volume = 0f;
		this.alertSouce.Play();
		// Moves 0.3 of volume per second from one track to the other, so the crossfade from 0.3
		// takes about one second.
		while (this.AudioSource.volume > 0f)
		{
			float change = Time.deltaTime * this.originalVolume;
			this.AudioSource.volume = Mathf.Clamp(this.AudioSource.volume - change, 0f, this.originalVolume);
			this.alertSouce.volume = Mathf.Clamp(this.alertSouce.volume + change, 0f, this.originalVolume);
			yield return null;
		}
		// Pins the alert track at full volume once the prep track is silent.
		this.alertSouce.volume = this.originalVolume;
		this.AudioSource.Stop();
	}

	private void Update()
	{
		if (Battle != null && Battle.GameEnded && !stoppingMusic)
		{
			StopMusic();
		}
	}

	private IEnumerator StopCoroutine()
	{
		while (this.AudioSource.volume > 0f || this.alertSouce != null && this.alertSouce.volume > 0f)
		{
			// Fades at 0.3 of the crossfade rate, about 0.09 volume per second, so a track at 0.3
			// takes roughly 3.3 seconds to go silent.
			float change = Time.deltaTime * this.originalVolume * 0.3f;
			this.AudioSource.volume = Mathf.Clamp(this.AudioSource.volume - change, 0f, this.originalVolume);
			if (this.alertSouce != null)
			{
				this.alertSouce.volume = Mathf.Clamp(this.alertSouce.volume - change, 0f, this.originalVolume);
			}
			yield return null;
		}
		if (this.alertSouce != null)
		{
			this.alertSouce.Stop();
		}
		this.AudioSource.Stop();
	}
}
