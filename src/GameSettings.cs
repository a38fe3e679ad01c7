/*
 * Holds the user options (resolution, vsync, effects quality, volumes, language, input, cursor,
 * tutorial and global stats), keeps the active instance in Current, and pushes the values into
 * engine and game subsystems. Load(Action) clears Current and runs Initialize. Initialize reads
 * stored bytes through the private Load, falls back to a default object when nothing usable
 * returns, applies graphics, audio and other options, sets Loaded, and then fires the stored
 * callback once. Save writes UTF-16 XML to GameStorageManager; a busy flag defers overlapping
 * saves, and a full-screen message lets the player retry failures. A -disablegamepad command-line
 * argument forces gamepad input off however the settings arrive.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

public class GameSettings
{
    /// <summary>
    /// Shared by the private Save and Load overloads.
    /// </summary>
    private static XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));

    /// <summary>
    /// Defaults come from the current screen and platform. VSync is 2 on Switch and 1 elsewhere.
    /// TextureLOD is 0 only when width exceeds 1920 (2560 gives 0, 1920 gives 1). XmlSerializer
    /// runs this constructor before applying stored values, so fields absent from a file keep these
    /// defaults.
    /// </summary>
    public GameSettings()
    {
        Width = Screen.width;
        Height = Screen.height;
        IsFullScreen = true;
        VSync = Application.platform == RuntimePlatform.Switch ? 2 : 1;
        if (Width > 1920)
            TextureLOD = 0;
        else
            TextureLOD = 1;
        FXQuality = 2;
        MusicVolume = 1f;
        SFXVolume = 1f;
        CutscenesVolume = 1f;
        GamepadInput = !ShouldDisableGamepad();
        Vibration = true;
        GamepadSound = true;
        UseCustomCursor = true;
        Language = TextDatabase.Instance.GetPossibleLanguage(Application.systemLanguage);
        SafeArea = 1.0f;
        Tutorial = new TutorialSettings();
        GlobalStats = new GameGlobalStats();
    }

    /// <summary>
    /// Current stays null from Load until the storage callback has built or read a settings object.
    /// </summary>
    public static GameSettings Current { get; private set; }

    public static bool Loaded { get; private set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public bool IsFullScreen { get; set; }

    public int VSync { get; set; }

    public int TextureLOD { get; set; }

    public int FXQuality { get; set; }

    private float sfxVolume = 1.0f;
    /// <summary>
    /// Each volume setter clamps to the 0–1 range, so 1.5 becomes 1 and -0.2 becomes 0.
    /// Deserialization goes through these setters too, so stored values are clamped as well.
    /// </summary>
    public float SFXVolume { get { return sfxVolume; } set { sfxVolume = Mathf.Clamp01(value); } }

    private float musicVolume = 1.0f;
    public float MusicVolume { get { return musicVolume; } set { musicVolume = Mathf.Clamp01(value); } }

    private float cutscenesVolume = 1.0f;
    public float CutscenesVolume { get { return cutscenesVolume; } set { cutscenesVolume = Mathf.Clamp01(value); } }

    /// <summary>
    /// This initializer runs before the constructor body, which then replaces it with the language
    /// picked from the system language.
    /// </summary>
    private SystemLanguage language = TextDatabase.Instance.DefaultLanguage;
    public SystemLanguage Language { get { return language; } set { language = value; } }

    public bool GamepadInput { get; set; }

    public bool Vibration { get; set; }

    public bool GamepadSound { get; set; }

    public bool UseCustomCursor { get; set; }

    public bool CreditsEnabled { get; set; }

    public bool DonePerformaceTest { get; set; }

    public float SafeArea { get; set; }

    public TutorialSettings Tutorial { get; set; }

    public GameGlobalStats GlobalStats { get; set; }

    /// <summary>
    /// Holds only one pending callback. If Load is called again before storage answers, the newer
    /// callback replaces the older one. The first load to finish invokes it and clears it, so it
    /// runs once.
    /// </summary>
    private static Action reloadCallback;

    /// <summary>
    /// Load the game settings from file
    /// </summary>
    /// <param name="callback"></param>
    public static void Load(Action callback)
    {
        reloadCallback = callback;
        // Clearing Current and Loaded makes Initialize skip both early exits and read storage
        // again.
        GameSettings.Current = null;
        Loaded = false;
        Initialize();
    }

    private static void Initialize()
    {
        // When settings already exist, only the command-line gamepad override is reapplied and
        // storage is not read.
        if (GameSettings.Current != null)
        {
            if (ShouldDisableGamepad())
            {
                Current.GamepadInput = false;
            }
            return;
        }
        if (Loaded)
            return;

        Debug.Log("Trying to load settings...");
        GameSettings.Load((settings, result) =>
            {

                // A null result covers a missing file, a load failure where the player chose
                // Continue, and a deserialization failure. All of these fall back to defaults.
                if (settings != null)
                {
                    Debug.Log("Loaded Settings from file. Language: " + settings.language);
                    GameSettings.Current = settings;
                }
                else
                {
                    Debug.Log("Creating new settings object.");
                    GameSettings.Current = new GameSettings();
                }
                // The override runs after loading, so it wins over the stored value. It changes
                // the in-memory object, which a later Save writes out.
                if (ShouldDisableGamepad())
                {
                    Current.GamepadInput = false;
                }
                // All options are applied before Loaded is set and the callback runs, so the
                // callback sees settings already in effect.
                Current.ApplyGraphicsOptions();
                Current.ApplyAudioOptions();
                Current.ApplyOtherOptions();
                Loaded = true;

                if (reloadCallback != null)
                {
                    // The callback is cleared before it is invoked, so a Load started inside it
                    // can register its own callback without that callback being wiped.
                    var cb = reloadCallback;
                    reloadCallback = null;
                    cb();
                }
            });
    }
    /// <summary>
    /// Applys the graphics options stored in this game setting
    /// </summary>
    public void ApplyGraphicsOptions()
    {
        // Consoles are fixed at medium shadows whatever FXQuality holds. Elsewhere 2 gives high, 1
        // gives medium, and any other value, including out-of-range ones, gives low.
        if (Application.platform == RuntimePlatform.Switch || Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne)
        {
            QualitySettings.shadowResolution = ShadowResolution.Medium;
        }
        else if (FXQuality == 2)
        {
            QualitySettings.shadowResolution = ShadowResolution.High;
        }
        else if (FXQuality == 1)
        {
            QualitySettings.shadowResolution = ShadowResolution.Medium;
        }
        else
        {
            QualitySettings.shadowResolution = ShadowResolution.Low;
        }

        // In the editor the frame rate is uncapped and vsync is off, whatever the setting.
        if (Application.isEditor)
        {
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 0;
        }
        else
        {
            // VSync 0 leaves the frame rate uncapped, 1 caps it at 60, and any other value caps it
            // at 30. The same number becomes vSyncCount, so the Switch default of 2 pairs
            // two-frame vsync with the 30 cap.
            if (VSync == 0)
            {
                Application.targetFrameRate = -1;
            }
            else if (VSync == 1)
            {
                Application.targetFrameRate = 60;
            }
            else
            {
                Application.targetFrameRate = 30;
            }

            QualitySettings.vSyncCount = VSync;
        }

        if (Screen.width != Width || Screen.height != Height || Screen.fullScreen != IsFullScreen)
        {
            // Only desktop players change resolution, and they do it through a coroutine. Other
            // platforms copy the real screen size back into Width and Height, so the mismatch
            // check passes next time. IsFullScreen is left as stored.
            if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer)
                CoroutineScheduler.RunCoroutine(SetResolution());
            else
            {
                Width = Screen.width;
                Height = Screen.height;
            }

        }

        // Listeners are notified only after the shadow, frame rate and resolution steps have run.
        GraphicsQualityManager.OnGraphicsQualityChanged();
    }

    /// <summary>
    /// Yields one frame before setting the resolution, then forces UI canvases to rebuild for the
    /// new size.
    /// </summary>
    IEnumerator SetResolution()
    {
        yield return null;
        Screen.SetResolution(Width, Height, IsFullScreen);
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Applys the audio options stored in this game setting
    /// </summary>
    public void ApplyAudioOptions()
    {
        AudioManager.ApplySettings(sfxVolume, musicVolume, cutscenesVolume);
    }

    /// <summary>
    /// Applys any other game setting that cannot be filed in the Graphics or the AudioOption
    /// </summary>
    public void ApplyOtherOptions()
    {
        TextDatabase.Instance.ApplyLanguageChange(Language);

        if (GamepadInput)
        {
            InputManager.EnableGamepadControls();
        }
        else
        {
            InputManager.DisabledGamepadControl();
        }
        InputManager.VibrationEnabled = Vibration;

        CustomCursor.SetCustomCursor(UseCustomCursor);
    }

    /// <summary>
    /// saving is true while a write chain is in progress. retryLater is true while one deferred
    /// retry is scheduled.
    /// </summary>
    bool saving = false;
    bool retryLater = false;
    public void Save(Action<StorageResults> callback = null)
    {
        // The first call writes. While a write is running, the next call schedules itself to run
        // again via CoroutineScheduler.Invoke with an argument of 2. Any further call while that
        // retry is pending gets Success at once without a write of its own. The deferred call may
        // itself find saving still true and defer again.
        if (!saving)
        {
            saving = true;

            // saving is cleared only when the whole SaveInternal chain finishes, including any
            // retries the player picks.
            SaveInternal(false, (result) =>
                {
                    saving = false;
                    if (callback != null)
                        callback(result);
                });
        }
        else
        {
            if (!retryLater)
            {
                retryLater = true;
                CoroutineScheduler.Invoke(() =>
                {
                    retryLater = false;
                    Save(callback);
                }, 2);
            }

            else if (callback != null)
            {
                callback(StorageResults.Success);
            }
        }
    }

    /// <summary>
    /// On failure it shows a message with Retry and ContinueWithoutSave. Choice 1 writes again with
    /// isRetry set; any other choice fades in and reports the failing result. On success it fades
    /// in and reports. The caller therefore gets only the final outcome.
    /// </summary>
    private void SaveInternal(bool isRetry, Action<StorageResults> callback)
    {
        Save(isRetry, result =>
            {
                if (result != StorageResults.Success)
                {
                    // PS4 sends alternate message when failing to save...
                    string mes = Application.platform == RuntimePlatform.PS4 && result == StorageResults.FileCorrupted ?
                                    "SaveErrorMessagePS4" :
                                    "SaveErrorMessage";
                    ScreenFade.ShowFullScreenMessage(TextDatabase.Localize(mes, true),
                                                     TextDatabase.Localize("Retry", true),
                                                     TextDatabase.Localize("ContinueWithoutSave", true), choice =>
                        {
                            ScreenFade.HideFullScreenMessage(() =>
                            {
                                if (choice == 1)
                                {
                                    SaveInternal(true, callback);
                                } else
                                {
                                    ScreenFade.FadeIn(null);
                                    if (callback != null)
                                        callback(result);
                                }
                            });
                        });
                }
                else
                {
                    ScreenFade.FadeIn(null);
                    if (callback != null)
                        callback(result);
                }
            });
    }

    /// <summary>
    /// Uses ToArray, which copies the full buffer contents whatever the stream position is.
    /// </summary>
    private void Save(bool isRetry, Action<StorageResults> callback = null)
    {
        try
        {
            MemoryStream memoryStream = new MemoryStream();
            var stream = new StreamWriter(memoryStream, Encoding.Unicode);
            serializer.Serialize(stream, this);
            var bytes = memoryStream.ToArray();
            GameStorageManager.SaveSettings(bytes, isRetry, callback);
        }
        catch (Exception ex)
        {
            // Errors are logged and reported to the callback as OtherError.
            Debug.Log("Error while saving the settings: " + ex.Message);
            if (callback != null)
                callback(StorageResults.OtherError);
        }
    }

    /// <summary>
    /// A missing file returns null quietly so defaults get built. Any other failure shows a
    /// message, with a separate text for a corrupted file. Retry (choice 1) reads again, and
    /// Continue returns null with the storage result.
    /// </summary>
    private static void Load(Action<GameSettings, StorageResults> callback)
    {
        GameStorageManager.LoadSettings((bytes, result) =>
            {
                Debug.Log("loading the settings: " + result.ToString());
                if (bytes == null)
                {
                    if (result == StorageResults.FileNotFound)
                    {
                        callback(null, result);
                    }
                    else
                    {
                        string mes = result == StorageResults.FileCorrupted ?
                                        TextDatabase.Localize("LoadErrorMessageCorrupt", true) :
                                        TextDatabase.Localize("LoadErrorMessage", true);
                        ScreenFade.ShowFullScreenMessage(mes,
                                                         TextDatabase.Localize("Retry", true),
                                                         TextDatabase.Localize("Continue", true), choice =>
                            {
                                ScreenFade.HideFullScreenMessage(() =>
                                {
                                    if (choice == 1)
                                    {
                                        Load(callback);
                                    }
                                    else
                                    {
                                        callback(null, result);
                                    }
                                });
                            });
                    }
                }
                else
                {
                    try
                    {
                        using (var reader = new StreamReader(new MemoryStream(bytes), Encoding.Unicode))
                        using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        {
                            var settings = serializer.Deserialize(xmlReader) as GameSettings;
                            // Reports Success once the bytes parse, whatever result storage
                            // returned alongside them.
                            callback(settings, StorageResults.Success);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Error while loading the settings: " + e.Message);
                        callback(null, StorageResults.OtherError);
                    }
                }
            });
    }

    /// <summary>
    /// The comparison is case-insensitive through ToUpper, so "-disableGamepad" matches. Every call
    /// rescans the arguments and logs on a match.
    /// </summary>
    static bool ShouldDisableGamepad()
    {
        foreach(var arg in Environment.GetCommandLineArgs())
        {
            if(arg.ToUpper() == "-DISABLEGAMEPAD")
            {
                Debug.Log("Disabling gamepad input from commandline");
                return true;
            }
        }

        return false;
    }
}
