/*
 * Plays pooled sound effects on AudioSource components and recycles them when they finish or fade
 * out. 2D sources are extra components on this object, while 3D sources sit on their own
 * GameObjects and are deactivated while pooled. A source moves from its pool to a playing list
 * when started, and back once Update sees it stopped or FadeOut has brought its volume to zero.
 * Every static entry point returns early, with null where it returns a source, while no instance
 * is alive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundEffectManager : MonoBehaviour
{
    [SerializeField]
    private AudioMixerGroup UIChannel;

    [SerializeField]
    private AudioMixerGroup FXChannel;

    private bool focusJustChanged;

    private List<AudioSource> playingSources = new List<AudioSource>();
    private List<AudioSource> fadingSources = new List<AudioSource>();
    private List<AudioSource> poolSources = new List<AudioSource>();

    // Sources that fade on unscaled time, so they still fade out while the game is paused.
    private List<AudioSource> unscaledSources = new List<AudioSource>();

    private List<AudioSource> playingSources3D = new List<AudioSource>();
    private List<AudioSource> poolSources3D = new List<AudioSource>();

    private static SoundEffectManager instance;

    /// <summary>
    /// deletePrevious stops the sources still playing the same sound first.
    /// </summary>
    public static AudioSource PlaySound(string soundName, bool isUI = true, bool randomizeVolume = true, bool loop = false, bool unscaledTime = false, bool deletePrevious = false)
    {
        if (instance == null) { return null; }
        
        AudioClip clip = GameAssetBundleManager.Load<AudioClip>(AssetCategory.Sounds, soundName);
        if (deletePrevious)
        {
            // Stops every playing 2D source that has the same clip; Update then returns them to
            // the pool on its next pass.
            instance.playingSources.FindAll(s => s.clip == clip).ForEach(s => s.Stop());
        }
        AudioSource source = instance.PlaySoundInternal(clip, isUI, randomizeVolume);
        source.loop = loop;
        // Marked after PlaySoundInternal, which drops a reused source from unscaledSources so an
        // earlier caller's setting does not carry over.
        if (unscaledTime) { instance.unscaledSources.Add(source); }
        return source;
    }

    public static AudioSource PlaySound(AudioClip clip, bool isUI, bool randomizeVolume = true)
    {
        if (instance == null) { return null; }

        return instance.PlaySoundInternal(clip, isUI, randomizeVolume);
    }

    public static AudioSource PlaySound3D(string soundName, Vector3 position, float maxDistance = 10f)
    {
        if (instance == null) { return null; }

        AudioClip clip = GameAssetBundleManager.Load<AudioClip>(AssetCategory.Sounds, soundName);
        return instance.PlaySound3DInternal(clip, position, maxDistance);
    }

    public static AudioSource PlaySound3D(AudioClip clip, Vector3 position, float maxDistance = 10f)
    {
        if (instance == null) { return null; }

        return instance.PlaySound3DInternal(clip, position, maxDistance);
    }

    public static void FadeOut(AudioSource source)
    {
        if (instance == null) { return; }

        // A source that has already stopped or is already silent is not queued for fading.
        if (!source.isPlaying || source.volume == 0f) { return; }
        
        instance.fadingSources.Add(source);
    }

    private AudioSource PlaySoundInternal(AudioClip clip, bool isUI, bool randomize)
    {
        AudioSource source = GetAudioSource();
        unscaledSources.Remove(source);
        source.outputAudioMixerGroup = isUI ? UIChannel : FXChannel;
        source.spatialBlend = 0f;
        source.clip = clip;

        if (randomize)
        {
            source.pitch = Random.Range(0.9f, 1.1f);
            // Each play gets a slightly different pitch and volume, so repeated sounds vary.
            source.volume = Random.Range(0.85f,1.15f);
        }
        else
        {
            source.volume = 1f;
            source.pitch = 1f;
        }

        source.Play();

        playingSources.Add(source);
        return source;
    }

    private AudioSource PlaySound3DInternal(AudioClip clip, Vector3 position, float maxDistance)
    {
        AudioSource source = GetAudioSource3D();
        source.transform.position = position;
        source.outputAudioMixerGroup = FXChannel;
        source.pitch = Random.Range(0.9f, 1.1f);
        source.volume = Random.Range(0.85f, 1.15f);
        source.maxDistance = maxDistance;
        source.spatialBlend = 1f;
        source.clip = clip;
        source.Play();

        playingSources3D.Add(source);
        return source;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        focusJustChanged = true;
    }

    private void Update()
    {
        // When going from "alt-tab" to game, "Time.deltaTime"
        // will be off and cause the music to mute.
        // Ignoring the first update after getting focus
        // since I could not find a reliable way to know when
        // to start updating again.
        if (focusJustChanged)
        {
            focusJustChanged = false;
            return;
        }

        UpdateFadingSources();
        UpdatePlayingSources();
        UpdatePlayingSources3D();
    }

    private void UpdateFadingSources()
    {
        for (int i = 0; i < fadingSources.Count; i++)
        {
            AudioSource source = fadingSources[i];
            if (source == null)
            {
                fadingSources.RemoveAt(i);
                i--;
                continue;
            }

            // Unscaled sources use real frame time, so they still fade while timeScale is 0; the
            // others lose one volume unit per second of game time, about a second from full
            // volume.
            source.volume -= unscaledSources.Contains(source) ? Time.unscaledDeltaTime : Time.deltaTime;
            if (source.volume <= 0f)
            {
                source.Stop();
                // A source in neither playing list is only stopped and dropped from fading, not
                // put back in a pool.
                if (playingSources.Contains(source))
                {
                    playingSources.Remove(source);
                    source.clip = null;
                    source.loop = false;
                    poolSources.Add(source);
                }
                else if (playingSources3D.Contains(source))
                {
                    source.gameObject.SetActive(false);
                    playingSources3D.Remove(source);
                    source.clip = null;
                    source.loop = false;
                    poolSources3D.Add(source);
                }

                source.loop = false;
                fadingSources.RemoveAt(i);
                i--;
            }
        }
    }

    private void UpdatePlayingSources()
    {
        for (int i = 0; i < playingSources.Count; i++)
        {
            AudioSource source = playingSources[i];
            // A finished source is also removed from fadingSources, so a fade still queued does
            // not carry over to its next use.
            if (!source.isPlaying)
            {
                playingSources.Remove(source);
                fadingSources.Remove(source);
                source.clip = null;
                source.loop = false;
                poolSources.Add(source);
                // i steps back because Remove shifts the next source into the current slot.
                i--;
            }
        }
    }

    private void UpdatePlayingSources3D()
    {
        for (int i = 0; i < playingSources3D.Count; i++)
        {
            AudioSource source = playingSources3D[i];
            if (!source.isPlaying)
            {
                // Deactivated while pooled and reactivated by GetAudioSource3D.
                source.gameObject.SetActive(false);
                playingSources3D.Remove(source);
                fadingSources.Remove(source);
                source.clip = null;
                source.loop = false;
                poolSources3D.Add(source);
                i--;
            }
        }
    }

    // Will reuse ones that are not playing
    private AudioSource GetAudioSource()
    {
        if (poolSources.Count > 0)
        {
            return poolSources.PopItem();
        }
        else
        {
            // With the pool empty, a new component is added to this GameObject, so components
            // build up to the largest number of 2D sounds active at once.
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            return source;
        }
    }

    private AudioSource GetAudioSource3D()
    {
        if (poolSources3D.Count > 0)
        {
            AudioSource source = poolSources3D.PopItem();
            source.gameObject.SetActive(true);
            return source;
        }
        else
        {
            GameObject go = new GameObject("3D Sound Source");
            AudioSource source = go.AddComponent<AudioSource>();
            source.playOnAwake = false;
            // These are defaults for a new object; PlaySound3DInternal overrides maxDistance on
            // every play.
            source.spatialBlend = 1f;
            source.maxDistance = 50f;
            source.rolloffMode = AudioRolloffMode.Linear;
            return source;
        }
    }

    private void Awake()
    {
        // The latest Awake sets the reference, and OnDestroy clears it so static calls return
        // early once the manager is gone.
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }
}
