/*
 * Runs the map scene. Start fades in from white, then after 3 s reveals the call pin and list item
 * with call sounds. The call item opens OldDispatchWindow, and once no window is open and that
 * window reports Sent, Update starts UpdateRoute, which fills the route over RouteDuration and
 * copies the fill into every card's TravelTime. Near the end a story clip plays, and FadeOut then
 * whitens the screen and chains the story scenes, the spirits game and a video before loading the
 * next level. UpdateInput decides every frame which list gets gamepad focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OldMapManager : MonoBehaviour
{
    /// <summary>
    /// True from Awake until FadeOut finishes its fade or this object is destroyed.
    /// </summary>
    public static bool IsBeingPlayed
    {
        get;
        private set;
    }

    [SerializeField]
    private OldMapPin Pin;

    [SerializeField]
    private RectTransform PinPositionOnMap;

    [SerializeField]
    private OldMapCallListItem CallItem;

    [SerializeField]
    private OldMapItemList CallList;

    [SerializeField]
    private UIGroupNavigation CallListNavigation;

    [SerializeField]
    private OldMapItemList MessageList;

    [SerializeField]
    private Image WhiteFade;

    [SerializeField]
    AudioClip CallSound;

    [SerializeField]
    AudioClip PoliceCarSound;

    [SerializeField]
    private AudioClip S32FirstPart;

    [SerializeField]
    private float RouteDuration = 6f;

    [SerializeField]
    private float FadeDuration = 1f;

    [SerializeField]
    private Sprite SoftwareCursor;

    [SerializeField]
    private Texture2D SystemCursor;

    /// <summary>
    /// Set when the route starts and never reset, so Update starts UpdateRoute at most once per
    /// scene.
    /// </summary>
    bool movingOnRoute;

    public void OnCallItemClick()
    {
        if (OldDispatchWindow.Instance.IsOpen && !movingOnRoute)
            return;

        OldDispatchWindow.Instance.Open();
    }

    void Awake()
    {
        // When this scene starts without prior setup, day 1 is initialized first. Card Update and
        // LateUpdate do nothing until GameInitialized is set.
        if (!GameManager.GameInitialized)
        {
            GameManager.InitializeNewDay(1);
        }

        IsBeingPlayed = true;
    }

    IEnumerator Start()
    {
        ScreenFade.FadeIn();
        CustomCursor.FadeOut();

        Pin.gameObject.SetActive(false);
        CallItem.gameObject.SetActive(false);
        // The scene starts fully white and, after a 0.5 s wait, fades to clear over FadeDuration.
        WhiteFade.color = Color.white;
        yield return new WaitForSeconds(0.5f);

        PresenceManager.UpdatePresence();
        float alpha = 1f;
        while (alpha > 0)
        {
            // Example: with FadeDuration 1 at 60 fps, alpha drops by about 0.017 per frame and
            // reaches 0 after about 60 frames; Clamp01 stops it at exactly 0, which ends the loop.
            alpha = Mathf.Clamp01(alpha - Time.deltaTime / FadeDuration);
            WhiteFade.color = new Color(1, 1, 1, alpha);
            yield return null;
        }

        WhiteFade.enabled = false;

        CustomCursor.SetCursorImage(SoftwareCursor, SystemCursor, new Vector2(50, 71));
        CustomCursor.FadeIn();

        yield return new WaitForSeconds(3f);
       
        Pin.gameObject.SetActive(true);
        CallItem.gameObject.SetActive(true);
        SoundEffectManager.PlaySound(CallSound, false, true);
        SoundEffectManager.PlaySound("PoliceRadioEffect Long", false, true);

        yield return new WaitForSeconds(0.5f);
        // Navigation is marked dirty 0.5 s after the call item is activated.
        CallListNavigation.SetDirty(1);
    }

    void Update()
    {
        UpdateInput();

        // Requires that no window is open as well as Sent, so the route does not start while the
        // dispatch window still counts as open.
        if (!WindowManager.AnyWindowOpen && OldDispatchWindow.Instance.Sent && !movingOnRoute)
        {
            movingOnRoute = true;
            StartCoroutine(UpdateRoute());
        }
    }

    void UpdateInput()
    {
        // Gamepad focus is taken from all three groups when another window is on top, when no
        // gamepad is in use, or while the debug overlay shows.
        if ((WindowManager.AnyWindowOpen && WindowManager.TopMostWindow != OldDispatchWindow.Instance) || !InputManager.UsingGamepad || DebugOverlay.IsVisible)
        {
            CallList.Deactivate();
            MessageList.Deactivate();
            OldMapCardList.Instance.IsActive = false;
            
        }
        else
        {
            // While the dispatch window is fully open, focus stays on the card list whatever the
            // Calls and Messages buttons do.
            if (OldDispatchWindow.Instance.CompletelyOpen)
            {
                CallList.Deactivate();
                MessageList.Deactivate();
                OldMapCardList.Instance.IsActive = true;
                return;
            }

            // Holding Calls or Messages moves focus to that list only while the button is held,
            // Calls wins if both are held, and releasing both returns focus to the cards.
            if (InputManager.GetButton(InputActions.Calls))
            {
                CallList.Activate();
                MessageList.Deactivate();
                OldMapCardList.Instance.IsActive = false;
                return;
            }
            else if (InputManager.GetButton(InputActions.Messages))
            {
                CallList.Deactivate();
                MessageList.Activate();
                OldMapCardList.Instance.IsActive = false;
                return;
            }
            else
            {
                CallList.Deactivate();
                MessageList.Deactivate();
                OldMapCardList.Instance.IsActive = true;
            }
        }
    }

    IEnumerator UpdateRoute()
    {
        Pin.Exit();
        CallItem.Exit();
        SoundEffectManager.PlaySound(PoliceCarSound, false, true);

        // A red route planner is aimed at the pin's local position and started, and its fill is
        // then driven by hand from 0 to 1.
        var planner = MapRoutePlanner.GetRoutePlanner(Color.red);
        planner.SetGoal(PinPositionOnMap.localPosition, true);
        planner.Start();

        float fill = 0;

        bool fadingOut = false;

        AudioSource firstPartAudio = null;
        SoundVibration soundVibration = null;

        while (fill < 1 || !fadingOut)
        {
            // Example: with RouteDuration 6 at 60 fps, fill rises about 0.0028 per frame and
            // reaches 1 after about 6 s; Clamp01 keeps it at 1 while the loop waits for the fade
            // to start.
            fill += (Time.deltaTime / RouteDuration);
            fill = Mathf.Clamp01(fill);
            planner.SetFill(fill);

            // Every card in Cards gets the same TravelTime, which each card shows as its timer
            // fill.
            for (int i = 0; i < OldMapCardList.Instance.Cards.Count; i++)
            {
                OldMapCardList.Instance.Cards[i].TravelTime = fill;
            }

            // The story clip starts on the first frame fill passes 0.8, about 4.8 s in with the
            // default duration; once firstPartAudio is set, this branch does not run again.
            if (fill > 0.8f && firstPartAudio == null)
            {
                firstPartAudio = SoundEffectManager.PlaySound(S32FirstPart, false, false);

                soundVibration = new SoundVibration(firstPartAudio, VibrationTypes.SmallHit,
                    0.2f, 0.4f, 0.6f, 2.01f, 2.25f, 2.4f, 2.55f, 2.7f, 2.88f, 4.45f, 4.0f, 75.0f, 5.07f);
            }

            if (soundVibration != null)
            {
                soundVibration.Update();
            }

            // The white fade starts 1 s before the clip ends. If the route finishes first, the
            // loop keeps running until the fade is started.
            if (!fadingOut && firstPartAudio != null && firstPartAudio.time >= firstPartAudio.clip.length - 1)
            {
                fadingOut = true;
                StartCoroutine(FadeOut());
            }

            yield return null;
        }
    }

    IEnumerator FadeOut()
    {
        // The cursor is hidden and reset to its default image while the screen turns white.
        CustomCursor.FadeOut();
        CustomCursor.ResetCursorImage();

        WhiteFade.enabled = true;
        WhiteFade.color = new Color(1, 1, 1, 0);

        float alpha = 0;
        while (alpha < 1)
        {
            alpha = Mathf.Clamp01(alpha + (Time.deltaTime / FadeDuration));
            WhiteFade.color = new Color(1, 1, 1, alpha);
            yield return null;
        }

        CustomCursor.FadeIn();
        // Cleared before the story scenes start, so IsBeingPlayed reads false while they run.
        IsBeingPlayed = false;

        // Each step starts from the previous step's completion callback, so the order is fixed:
        // S32-1, the spirits game, S32-2, the S32-3 video, then the DayStart level.
        StorySceneObjectPlayer.Show("S32-1", () =>
        {
            SpiritsGame.Show(() =>
            {
                StorySceneObjectPlayer.Show("S32-2", () =>
                {
                    StorySceneVideoPlayer.Show("S32-3", () =>
                    {
                        GameLevelManager.LoadLevel("DayStart", true, null);
                    });
                });
            });
        });
    }

    void OnDestroy()
    {
        // Clears the flag if the scene unloads before FadeOut reaches that point.
        IsBeingPlayed = false;
    }
}
