/*
 * AudioClip extension helpers that add random variation. Play sets the source's clip with pitch
 * 0.9–1.1 and volume 0.85–1.15. PlayOneShot overlays the clip without replacing the source's clip.
 * The array forms pick one clip at random, since integer Range excludes its maximum, and do
 * nothing for a null or empty array.
 */
using System;
using UnityEngine;

public static class SoundUtility
{
	public static void Play(this AudioClip clip, AudioSource source)
	{
		if (clip == null)
		{
			Debug.LogWarning("The clip to play was null");
		}
		source.clip = clip;
		source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		source.volume = UnityEngine.Random.Range(0.85f, 1.15f);
		source.Play();
	}

	public static void PlayOneShot(this AudioClip clip, AudioSource source)
	{
		if (clip == null)
		{
			Debug.LogWarning("The clip to play was null");
		}
		// PlayOneShot's second argument is a volume scale, so this value varies loudness rather
		// than pitch.
		var pitch = UnityEngine.Random.Range(0.85f, 1.15f);
		source.PlayOneShot(clip, pitch);
	}

	public static void Play(this AudioClip[] clips, AudioSource source)
	{
		if (clips == null || clips.Length == 0f) return;
		int clipIndex = UnityEngine.Random.Range(0, clips.Length);
		AudioClip clip = clips[clipIndex];
		source.clip = clip;
		source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		source.volume = UnityEngine.Random.Range(0.85f, 1.15f);
		source.Play();
	}

	public static void PlayOneShot(this AudioClip[] clips, AudioSource source)
	{
		if (clips == null || clips.Length == 0f) return;
		var index = UnityEngine.Random.Range(0, clips.Length);
		AudioClip clip = clips[index];
		var pitch = UnityEngine.Random.Range(0.85f, 1.15f);
		source.PlayOneShot(clip, pitch);
	}
}
