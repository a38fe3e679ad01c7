/*
 * Drives the startup scene: it fades the cursor out, waits for asset bundles, applies a language
 * picked from the system language while SplashVisible is set, waits for storage, sets
 * UserSelected, then loads settings and moves to the main menu, either directly or through
 * IntroCoroutine. The static flags let other code see how far startup has got, and the button
 * handlers set fields that the coroutines wait on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSplashScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject Background;
    [SerializeField]
    private GameObject SplashScreen;
    [SerializeField]
    private GameObject StartButton;
    [SerializeField]
    private GameObject LoadingMessage;
    [SerializeField]
    private GameObject AutosaveMessage;
    [SerializeField]
    private Transform LoadingIcon;

    public static bool SplashVisible { get; private set; }
    public static bool UserSelected { get; private set; }

    private bool startButtonPressed;
    private bool autosaveContinue;

    private AsyncOperation nextScene;

    private float angle;

    public void SkipIntro()
    {
    }

    public void StartTheGame()
    {
        startButtonPressed = true;
    }

    public void ContinueFromAutosaveMessage()
    {
        autosaveContinue = true;
    }

    private IEnumerator Start()
    {
        CustomCursor.FadeOut();

        // Everything after this line runs only once asset bundles have finished loading.
        yield return GameAssetBundleManager.WaitWhileLoading();

        SplashVisible = true;
        yield return StartCoroutine(DoSplashScreen());
        SplashVisible = false;

        yield return new WaitUntil(() => GameStorageManager.IsInitialized);

        UserSelected = true;

        GameSettings.Load(() =>
        {
            SplashScreen.SetActive(false);

            if (BuildInfo.Instance.ShowIntro)
            {
                StartCoroutine(IntroCoroutine());
            }
            else
            {
                nextScene = SceneManager.LoadSceneAsync("MainMenu");
                nextScene.allowSceneActivation = true;
            }
        });
    }

    private IEnumerator DoSplashScreen()
    {
        TextDatabase.Instance.ApplyLanguageChange(TextDatabase.Instance.GetPossibleLanguage(Application.systemLanguage));

        yield break;
    }

    private IEnumerator ShowSplashScreen()
    {
        // Any gamepad may press start; after the press, input locks to the pad that was used.
        InputManager.UnlockAllGamepads();

        SplashScreen.SetActive(true);
        AutosaveMessage.SetActive(false);
        LoadingMessage.SetActive(false);

        startButtonPressed = false;
        StartButton.SetActive(true);

        yield return new WaitUntil(() => startButtonPressed);

        InputManager.LockGamepadToLastOneUsed();

        StartButton.SetActive(false);
        LoadingMessage.SetActive(true);

        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator ShowAutoSaveMessage()
    {
        bool waitingFade = true;

        // Each fade is awaited through a flag cleared by its completion callback; the fade-in
        // after showing the message is not awaited.
        ScreenFade.FadeOut(() => waitingFade = false);
        yield return new WaitWhile(() => waitingFade);

        AutosaveMessage.SetActive(true);

        ScreenFade.FadeIn(null);

        autosaveContinue = false;
        yield return new WaitUntil(() => autosaveContinue);

        waitingFade = true;
        ScreenFade.FadeOut(() => waitingFade = false);
        yield return new WaitWhile(() => waitingFade);

        AutosaveMessage.SetActive(false);
    }

    private void Update()
    {
        // 180 degrees per second, so half a turn each second regardless of frame rate.
        angle += Time.deltaTime * 180f;
        LoadingIcon.localRotation = Quaternion.Euler(0, -angle, 0);
    }

    private IEnumerator IntroCoroutine()
    {
        yield return null;

        nextScene = SceneManager.LoadSceneAsync("MainMenu");
        // Activation is switched off and then back on before the load finishes, so the scene
        // activates as soon as it is loaded.
        nextScene.allowSceneActivation = false;
        nextScene.priority = 1;

        nextScene.allowSceneActivation = true;

        ScreenFade.FadeOut(() =>
        {
            CustomCursor.FadeIn();
        });
    }
}
