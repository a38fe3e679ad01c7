/*
 * Converts between GameSettings.Current and the option selectors. InitializeSettings loads stored
 * values into the selectors. Each Apply method writes one group of selectors back, applies that
 * group and saves on desktop players. The Language, Gamepad and Cursor selectors are optional and
 * are skipped when unassigned. Vibration, gamepad sound, gamepad input and custom cursor map index
 * 1 to true and any other index to false.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
    [SerializeField]
    private ScreenModeSelector ScreenMode;

    [SerializeField]
    private ResolutionSelector Resolution;

    [SerializeField]
	private OptionsList VSync;

    [SerializeField]
    private OptionsList EffectsQuality;

    [SerializeField]
    private OptionsList SFXVolume;

    [SerializeField]
    private OptionsList MusicVolume;

    [SerializeField]
	private OptionsList CutsceneVolume;

    [SerializeField]
    private OptionsList Language;

    [SerializeField]
    private OptionsList Gamepad;

    [SerializeField]
    private OptionsList Vibration;

    [SerializeField]
    private OptionsList Cursor;

    [SerializeField]
    private OptionsList GamepadSound;

    [SerializeField]
	private OptionsList SafeArea;

	public void ApplyGraphicsOptions()
    {
        // Resolution and screen mode are written only in a standalone desktop build; the editor
        // and other platforms keep the stored values.
        if (!Application.isEditor)
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
            {
                GameSettings.Current.Width = Resolution.SelectedResolution.width;
                GameSettings.Current.Height = Resolution.SelectedResolution.height;
                GameSettings.Current.IsFullScreen = ScreenMode.SelectedFullScreenMode;
            }
        }

        // VSync and effects quality are stored as the selector index itself.
        GameSettings.Current.VSync = VSync.CurrentIndex;
        GameSettings.Current.FXQuality = EffectsQuality.CurrentIndex;
        GameSettings.Current.ApplyGraphicsOptions();

        // Only desktop players save here; elsewhere, settings are saved when OptionsMenu or
        // OptionsInPauseMenu closes.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            GameSettings.Current.Save();
        }
    }

    public void ApplyAudioOptions()
    {
        // Volume selectors step in tenths; for example, index 7 gives 0.7.
        GameSettings.Current.SFXVolume = (float)SFXVolume.CurrentIndex / 10;
        GameSettings.Current.MusicVolume = (float)MusicVolume.CurrentIndex / 10;
        GameSettings.Current.CutscenesVolume = (float)CutsceneVolume.CurrentIndex / 10;
        GameSettings.Current.GamepadSound = GamepadSound.CurrentIndex == 1;
        GameSettings.Current.ApplyAudioOptions();

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            GameSettings.Current.Save();
        }
    }

    public void ApplyOtherOptions()
    {
        if(Language != null)
        {
            // The index is a position in TextDatabase.Instance.Languages, in the same order
            // InitializeSettings adds the names.
            GameSettings.Current.Language = TextDatabase.Instance.Languages[Language.CurrentIndex];
        }

        GameSettings.Current.Vibration = Vibration.CurrentIndex == 1;

        if(Gamepad != null)
        {
            GameSettings.Current.GamepadInput = Gamepad.CurrentIndex == 1;
        }

        if(Cursor != null)
        {
            GameSettings.Current.UseCustomCursor = Cursor.CurrentIndex == 1;
        }

        // Index 0 gives 0.9 and index 10 gives 1.0, so the selector covers values from 0.9 upward
        // in hundredths.
        GameSettings.Current.SafeArea = ((float)SafeArea.CurrentIndex + 90) / 100;

		GameSettings.Current.ApplyOtherOptions();

        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            GameSettings.Current.Save();
        }
    }

    public void InitializeSettings()
    {
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            // Resolutions are listed and the stored size is selected only on desktop players, the
            // same platforms where ApplyGraphicsOptions writes them back.
            Resolution.InitializeResolutions();
            Resolution.SetResolution(GameSettings.Current.Width, GameSettings.Current.Height);
        }

        VSync.CurrentIndex = GameSettings.Current.VSync;
        EffectsQuality.CurrentIndex = GameSettings.Current.FXQuality;
        // The cast truncates, so a stored volume between tenths rounds down; for example, 0.75
        // loads as index 7.
        SFXVolume.CurrentIndex = (int)(GameSettings.Current.SFXVolume * 10);
        MusicVolume.CurrentIndex = (int)(GameSettings.Current.MusicVolume * 10);
        CutsceneVolume.CurrentIndex = (int)(GameSettings.Current.CutscenesVolume * 10);

        if(Language != null)
        {
            // The list is rebuilt on every call, so its entries follow the current Languages array
            // and their localized names.
            Language.Clear();

            for (int i = 0; i < TextDatabase.Instance.Languages.Length; i++)
            {
                SystemLanguage language = TextDatabase.Instance.Languages[i];
                string translated = TextDatabase.GetLocalizedLanguageName(language);

                Language.AddItem(translated);
            }

            Language.CurrentIndex = TextDatabase.Instance.GetLanguageIndex(GameSettings.Current.Language);
        }

        if(Gamepad != null)
        {
            Gamepad.CurrentIndex = GameSettings.Current.GamepadInput ? 1 : 0;
        }

        if (Cursor != null)
        {
            Cursor.CurrentIndex = GameSettings.Current.UseCustomCursor ? 1 : 0;
        }

		Vibration.CurrentIndex = GameSettings.Current.Vibration ? 1 : 0;
        GamepadSound.CurrentIndex = GameSettings.Current.GamepadSound ? 1 : 0;
        // This reverses the mapping in ApplyOtherOptions, and the cast truncates; for example, a
        // stored 1.0 gives 100 - 90 = index 10.
        SafeArea.CurrentIndex = (int)(GameSettings.Current.SafeArea * 100) - 90;
    }
}
