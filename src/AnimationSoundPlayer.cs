/*
 * Plays a named 3D sound effect at this object's current position, with 10 passed as the third
 * argument.
 */
using UnityEngine;

public class AnimationSoundPlayer : MonoBehaviour {
    public void PlaySound(string soundName)
    {
        SoundEffectManager.PlaySound3D(soundName, transform.position, 10f);
    }
}
