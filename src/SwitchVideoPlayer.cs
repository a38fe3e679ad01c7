/*
 * Video player whose methods do nothing here: PlayVideo returns null, the control methods are
 * empty, and only IsPlaying and Volume hold values, with volume starting at 1.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SwitchVideoPlayer
{
	public bool IsPlaying { get; set; }

	public float VideoLength { get; private set; }

	public float Time { get; private set; }

	public float Volume
	{
		get
		{
			return this.volume;
		}
		set
		{
			this.volume = value;
		}
	}

	public Material PlayVideo(string videoPath, Shader videoShader)
	{
		return null;
	}

	public void Pause()
	{
	}

	public void Resume()
	{
	}

	public void Stop()
	{
	}

	public void UpdateVideo()
	{
	}

	public void CleanUp()
	{
	}

	private float volume = 1f;
}
