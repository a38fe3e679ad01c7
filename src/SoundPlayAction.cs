/*
 * Plays a serialized AudioSource on demand; Reset fills that field from the same GameObject when
 * the component is added in the editor.
 */
using UnityEngine;

public class SoundPlayAction : MonoBehaviour
{
	private void Reset()
	{
		this.audioSource = base.GetComponent<AudioSource>();
	}

	public void PlaySound()
	{
		this.audioSource.Play();
	}

	[SerializeField]
	private AudioSource audioSource;
}
