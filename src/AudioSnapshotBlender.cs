/*
 * Cross-fades an AudioMixer between two snapshots. Awake packs both snapshots into one array with
 * a weight pair for each end, and FadeToTarget or FadeToDefault passes the matching pair to
 * TransitionToSnapshots over the given seconds, so Awake must run before either fade.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSnapshotBlender : MonoBehaviour
{
	[SerializeField] private AudioMixer Mixer;
	[SerializeField] private AudioMixerSnapshot DefaultSnapshot;
	[SerializeField] private AudioMixerSnapshot TargetSnapshot;

	private AudioMixerSnapshot[] snapshots;
	private float[] defaultWeights;
	private float[] targetWeights;

	public void FadeToTarget(float duration)
	{
		Mixer.TransitionToSnapshots(snapshots, targetWeights, duration);
	}

	public void FadeToDefault(float duration)
	{
		Mixer.TransitionToSnapshots(snapshots, defaultWeights, duration);
	}

	private void Awake()
	{
		snapshots = new AudioMixerSnapshot[] { DefaultSnapshot, TargetSnapshot };
		defaultWeights = new float[] { 1f, 0f };
		targetWeights = new float[] { 0f, 1f };
	}
}
