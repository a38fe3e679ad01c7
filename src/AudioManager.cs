using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Sets the game's audio mixer: the player's volumes for sound effects, music and cutscenes
/// (GameSettings), and the screen's visibility, which takes all sound down with the picture while
/// the screen fades to black. The mixer is the one MusicManager plays its music through; it exposes
/// the parameters MasterVolume, SFXVolume, MusicVolume and CutscenesVolume, in decibels.
/// </summary>
public static class AudioManager
{
    private static float sfxVolume = 1f;
    private static float musicVolume = 1f;
    private static float cutscenesVolume = 1f;
    private static float screenVisibility = 1f;

    public static void ApplySettings(float sfx, float music, float cutscenes)
    {
        sfxVolume = sfx;
        musicVolume = music;
        cutscenesVolume = cutscenes;
        Apply();
    }

    /// <summary>
    /// 0 is a black screen, 1 a fully visible one. ScreenFade calls this every frame, so settings
    /// given before the mixer was there are applied from then on.
    /// </summary>
    public static void SetScreenVisibility(float visibility)
    {
        screenVisibility = visibility;
        Apply();
    }

    private static void Apply()
    {
        if (MusicManager.Instance == null || MusicManager.Instance.MusicChannel == null)
        {
            return;
        }

        AudioMixer mixer = MusicManager.Instance.MusicChannel.audioMixer;
        mixer.SetFloat("MasterVolume", ToDecibels(screenVisibility));
        mixer.SetFloat("SFXVolume", ToDecibels(sfxVolume));
        mixer.SetFloat("MusicVolume", ToDecibels(musicVolume));
        mixer.SetFloat("CutscenesVolume", ToDecibels(cutscenesVolume));
    }

    /// <summary>
    /// A volume of 1 is 0 dB and 0.5 about -6 dB; 0 is the mixer's floor of -80 dB (silence).
    /// </summary>
    private static float ToDecibels(float volume)
    {
        if (volume <= 0.0001f)
        {
            return -80f;
        }

        return 20f * Mathf.Log10(volume);
    }
}
