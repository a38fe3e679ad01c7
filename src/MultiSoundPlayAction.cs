/*
 * Plays an inspector-listed clip, chosen by index, through the audio source that Reset picks from
 * this GameObject.
 */
using UnityEngine;

public class MultiSoundPlayAction : MonoBehaviour
{
    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioClip[] Clips;

    void Reset()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySound(int index)
    {
        SoundUtility.PlayOneShot(Clips[index], audioSource);
    }
}
