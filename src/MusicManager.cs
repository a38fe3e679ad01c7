/*
 * Drives one music AudioSource in two modes: a single named track started by Play, or a radio mode
 * that draws weighted tracks for the current day until that day's list is used up. Every public
 * entry stops all running coroutines first, so only one fade or tuning sequence controls the
 * source at a time. The paused, todayMusic and playingNextTrack fields decide whether Update may
 * start another radio track, with a tuning noise playing for a random pause between tracks. Awake
 * keeps the first instance and destroys later duplicates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource MusicSource;

    private bool paused;

    private int numFramesWithoutMusic;

    private bool playingNextTrack;

    private AudioSource radioNoise;

    private string lastPlayedMusicId;

    private List<RadioData> todayMusic;

    private static MusicManager instance;

    public bool IsPlaying
    {
        get { return MusicSource.isPlaying; }
    }

    public float Position
    {
        get
        {
            if (MusicSource.clip != null)
            {
                // Normalized progress: 30 s into a 120 s clip gives 0.25, and it is 0 when no clip
                // is loaded.
                return MusicSource.time / MusicSource.clip.length;
            }
            else
            {
                return 0f;
            }
        }
    }

    public AudioMixerGroup MusicChannel
    {
        get { return MusicSource.outputAudioMixerGroup; }
    }

    public void Play(string musicId)
    {
        // Setting todayMusic to null turns radio mode off, so Update queues no further tracks
        // after this one ends.
        CancelRadioMusic();

        StopAllCoroutines();

        StartCoroutine(PlayFadeCoroutine(musicId, 1f));
    }

    public void PlayRadioMusic()
    {
        // Music will throw some exceptions when not initialized
        if (!GameManager.GameInitialized) { return; }

        StopAllCoroutines();
        // A tuning coroutine stopped here clears neither its flag, which would keep Update from starting the next track, nor its noise.
        playingNextTrack = false;
        if (radioNoise != null)
        {
            SoundEffectManager.FadeOut(radioNoise);
            radioNoise = null;
        }

        // This list is consumed by PlayNextRadioTrack, which removes each track it plays; Update
        // stops starting tracks once it is empty.
        todayMusic = RadioDatabase.Instance.GetTodayMusic(GameManager.State.Day);

        // Don't start with the track that was played last
        if (!string.IsNullOrEmpty(lastPlayedMusicId))
        {
            // Only the first match is removed; if it was the day's only track, the list is left
            // empty and nothing plays.
            for (int i = 0; i < todayMusic.Count; i++)
            {
                if (todayMusic[i].Id == lastPlayedMusicId)
                {
                    todayMusic.RemoveAt(i);
                    break;
                }
            }
        }

        PlayNextRadioTrack();
    }

    public void PauseMusic(float fadeDuration = 1f)
    {
        StopAllCoroutines();

        if (radioNoise != null)
        {
            SoundEffectManager.FadeOut(radioNoise);
            radioNoise = null;
        }

        paused = true;
        // Cleared because StopAllCoroutines may have ended a tuning coroutine before it reset the
        // flag.
        playingNextTrack = false;

        StartCoroutine(FadeOutCoroutine(fadeDuration, false));
    }

    public void ResumeMusic(float fadeDuration = 1f)
    {
        StopAllCoroutines();

        // paused stays true until the fade in completes, which keeps Update from advancing the
        // radio during the fade.
        StartCoroutine(FadeInCoroutine(fadeDuration));
    }

    public void StopMusic(float fadeDuration = 1f)
    {
        CancelRadioMusic();
        StopAllCoroutines();

        // A duration of zero or less stops at once and sets the volume to zero; a positive one
        // fades out over 2 seconds and then stops.
        if (fadeDuration <= 0f)
        {
            MusicSource.Stop();
            MusicSource.volume = 0f;
        }
        else
        {
            StartCoroutine(FadeOutCoroutine(2f, true));
        }
    }

    private IEnumerator PlayFadeCoroutine(string musicId, float fadeDuration)
    {
        if (MusicSource.isPlaying)
        {
            // Fades the current track down by one volume unit per second of frame time, so it
            // takes about a second from full volume.
            while (MusicSource.volume > 0f)
            {
                MusicSource.volume -= Time.deltaTime;
                yield return null;
            }
            MusicSource.Stop();
        }

        MusicSource.volume = 0f;
        MusicSource.clip = GameAssetBundleManager.Load<AudioClip>(AssetCategory.Music, musicId);

        // Each frame in which the source is not playing restarts it from time zero, which also
        // starts the new clip on the first frame; with fadeDuration 1 the volume reaches 1 after
        // about a second.
        while (MusicSource.volume < 1f)
        {
            yield return null;
            if (!MusicSource.isPlaying)
            {
                MusicSource.time = 0f;
                MusicSource.Play();
            }
            MusicSource.volume += Time.deltaTime / fadeDuration;
        }
    }

    private IEnumerator FadeInCoroutine(float fadeDuration)
    {
        MusicSource.UnPause();

        MusicSource.volume = 0f;
        while (MusicSource.volume < 1f)
        {
            yield return null;
            MusicSource.volume += Time.deltaTime / fadeDuration;
        }
        MusicSource.volume = 1f;

        paused = false;
    }

    private IEnumerator FadeOutCoroutine(float fadeDuration, bool stop)
    {
        while (MusicSource.volume > 0f)
        {
            MusicSource.volume -= Time.deltaTime / fadeDuration;
            yield return null;
        }

        if (stop)
        {
            MusicSource.Stop();
        }
        else
        {
            MusicSource.Pause();
        }
    }

    private void Update()
    {
        // Radio playback advances only when the music is not paused, radio mode is on and no
        // tuning sequence is already running.
        if (paused || todayMusic == null || playingNextTrack)
        {
            return;
        }

        if (!MusicSource.isPlaying && todayMusic.Count > 0)
        {
            numFramesWithoutMusic++;
            // Needs six silent frames; the counter resets only when it fires, so silent frames
            // from separate gaps also add up.
            if (numFramesWithoutMusic > 5)
            {
                numFramesWithoutMusic = 0;
                playingNextTrack = true;

                StartCoroutine(PlayNextRadioTrackCoroutine());
            }
        }
    }

    private IEnumerator PlayNextRadioTrackCoroutine()
    {
        radioNoise = SoundEffectManager.PlaySound("TuningRadio", false, true);

        yield return new WaitForSeconds(Random.Range(0f, 10f));

        SoundEffectManager.FadeOut(radioNoise);
        radioNoise = null;

        PlayNextRadioTrack();

        yield return null;

        playingNextTrack = false;
    }

    // Picks a track based on a chance for the current day
    // Track is removed from the list of available tracks
    // since every track must be played before being replayed.
    private void PlayNextRadioTrack()
    {
        if (todayMusic.Count == 0)
        {
            return;
        }

        int totalChance = 0;
        for (int i = 0; i < todayMusic.Count; i++)
        {
            // DayChance is indexed by day minus one, so day 1 reads element 0.
            totalChance += todayMusic[i].DayChance[GameManager.State.Day - 1];
        }

        // Weighted pick: with weights 2, 5 and 3 the total is 10, and index 0 to 1 picks the first
        // track, 2 to 6 the second and 7 to 9 the third; if every weight is zero, no track matches
        // and nothing plays.
        int index = Random.Range(0, totalChance);
        totalChance = 0;
        for (int i = 0; i < todayMusic.Count; i++)
        {
            totalChance += todayMusic[i].DayChance[GameManager.State.Day - 1];
            if (index < totalChance)
            {
                lastPlayedMusicId = todayMusic[i].Id;
                todayMusic.RemoveAt(i);
                StartCoroutine(PlayFadeCoroutine(lastPlayedMusicId, 1f));
                break;
            }
        }
    }

    private void CancelRadioMusic()
    {
        todayMusic = null;
        playingNextTrack = false;

        paused = false;

        if (radioNoise != null)
        {
            SoundEffectManager.FadeOut(radioNoise);
            radioNoise = null;
        }
    }

    public static MusicManager Instance
    {
        get
        {
            return instance == null ? null : instance;
        }
    }

    private void Awake()
    {
        // A duplicate manager destroys its own GameObject, so the first one stays the one Instance
        // returns.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }
}
