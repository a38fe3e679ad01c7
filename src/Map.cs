/*
 * Places a pin on the map for each new assignment and opens the matching dispatch window when one
 * is requested. The static entry points go through the instance stored in Awake. AddNewPin picks a
 * template by assignment type, parents the pin and gives it a free offset slot among pins at the
 * same location. It then re-sorts every pin by camera depth and starts a tutorial coroutine. While
 * a pin tutorial runs, the static ShowingPinTutorial flag makes ShowDispatchWindow return early,
 * and LateUpdate drops destroyed pins and moves the rest each unpaused frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
    [SerializeField]
    private Transform PinsRoot;

    [Space(20)]
    [SerializeField]
    private MapPin CrimePinTemplate;

    [SerializeField]
    private MapPin CrimePinFirstDayTemplate;

    [SerializeField]
    private MapPin InvestigationPinTemplate;

    [SerializeField]
    private MapPin ArrestPinTemplate;

    [SerializeField]
    private MapPin SideQuestPinTemplate;

    [SerializeField]
    private MapPin PlatinumSideQuestPinTemplate;

    [SerializeField]
    private MapPin SilverSideQuestPinTemplate;

    [SerializeField]
    private MapPin TacticsPinTemplate;

    [SerializeField]
    private MapPin AssaultPinTemplate;

    [SerializeField]
    private MapPin FriendPinTemplate;

    [SerializeField]
    private Camera MapCamera;

    [SerializeField]
    private GameObject CallsTitle;

    /// <summary>
    /// Set while a window is being opened. It stays true through the asynchronous close of the
    /// other friend-type window, so calls made meanwhile return without opening a second window.
    /// </summary>
    private static bool openingDispatchWindow;

    /// <summary>
    /// Reused by GetOffsetIndex to hold the free offset slots, so no list is allocated for each new
    /// pin.
    /// </summary>
    private List<int> tempOffsetIndices = new List<int>();

    public List<MapPin> Pins { get; private set; }

    public static bool ShowingPinTutorial { get; private set; }

    private static Map instance;

    /// <summary>
    /// Horizontal view direction captured in SortPins just before sorting; PinComparer reads it, so
    /// it has to be set before Sort runs.
    /// </summary>
    private Vector3 cameraForward;

    /// <summary>
    /// Create visual representation for a call on the map
    /// </summary>
    /// <param name="call">New call, should be derived from "Assignment" class</param>
    /// <returns>Visual representation of the call (often called a pin in code)</returns>
    public static MapPin AddNewCallPin(Assignment call)
    {
        // Relies on Awake having set instance; called before that, this throws a
        // NullReferenceException.
        return instance.AddNewPin(call);
    }

    /// <summary>
    /// Opens a dispatch window for the selected assignment.
    /// </summary>
    /// <param name="call">Assignment to select officers for</param>
    /// <param name="forced">Hide the close button and make the window force-opened</param>
    public static void ShowDispatchWindow(Assignment call, bool forced = false)
    {
        // Calls already dispatched or due for removal get no window, and none opens while a pin
        // tutorial holds the screen.
        if (call.OfficersSent || call.ShouldRemoveCall || ShowingPinTutorial)
        {
            return;
        }

        if (openingDispatchWindow)
        {
            return;
        }

        // Each branch below clears the flag once its window has been shown or, for the friend-type
        // windows, once the other window has finished closing.
        openingDispatchWindow = true;

        // Determine which window is needed
        if ((call is Crime) || (call is DayZeroAssignment))
        {
            DispatchWindowSingletone<CrimeDispatchWindow>.Instance.Show(call, forced);
            openingDispatchWindow = false;
        }
        else if (call is InvestigationAssignment)
        {
            DispatchWindowSingletone<InvestigationDispatchWindow>.Instance.Show((InvestigationAssignment)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is InvestigationArrest)
        {
            DispatchWindowSingletone<ArrestDispatchWindow>.Instance.Show((InvestigationArrest)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is PlatinumSideQuest)
        {
            // PlatinumSideQuest is tested before SideQuest, so a call matching both types takes
            // this branch; AddNewPin and ShowNormalPinTutorial use the same precedence.
            DispatchWindowSingletone<SideQuestDispatchWindow>.Instance.Show((PlatinumSideQuest)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is SideQuest)
        {
            DispatchWindowSingletone<SideQuestDispatchWindow>.Instance.Show((SideQuest)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is TacticsAssignment)
        {
            DispatchWindowSingletone<TacticsDispatchWindow>.Instance.Show((TacticsAssignment)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is GangTacticsArrest)
        {
            DispatchWindowSingletone<TacticsDispatchWindow>.Instance.Show((GangTacticsArrest)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is AssaultObjectiveAssignment)
        {
            DispatchWindowSingletone<AssaultObjectiveDispatchWindow>.Instance.Show((AssaultObjectiveAssignment)call, forced);
            openingDispatchWindow = false;
        }
        else if (call is CureAlcoholismAssignment)
        {
            var cureAlcoholism = call as CureAlcoholismAssignment;
            if (DispatchWindowSingletone<FriendDispatchWindow>.Instance.IsOpen)
            {
                // The friend window must finish closing before the cure window is shown, so the
                // flag is only cleared in the close callback; until then further
                // ShowDispatchWindow calls are ignored.
                DispatchWindowSingletone<FriendDispatchWindow>.Instance.Close(() =>
                {
                    DispatchWindowSingletone<CureAlcoholismDispatchWindow>.Instance.Show(cureAlcoholism, forced);
                    openingDispatchWindow = false;
                });
            }
            else
            {
                DispatchWindowSingletone<CureAlcoholismDispatchWindow>.Instance.Show(cureAlcoholism, forced);
                openingDispatchWindow = false;
            }
        }
        else if (call is FriendAssignment)
        {
            var friend = call as FriendAssignment;
            if (DispatchWindowSingletone<CureAlcoholismDispatchWindow>.Instance.IsOpen)
            {
                // Same hand-off in reverse: the cure window closes first, then the friend window
                // opens in its callback.
                DispatchWindowSingletone<CureAlcoholismDispatchWindow>.Instance.Close(() =>
                {
                    DispatchWindowSingletone<FriendDispatchWindow>.Instance.Show(friend, forced);
                    openingDispatchWindow = false;
                });
            }
            else
            {
                DispatchWindowSingletone<FriendDispatchWindow>.Instance.Show(friend, forced);
                openingDispatchWindow = false;
            }
        }
    }

    /// <summary>
    /// Crime and DayZeroAssignment pins use a separate template when the game day is 1, and silver
    /// side quests get their own template; any type without a branch throws before anything is
    /// created or registered.
    /// </summary>
    private MapPin AddNewPin(Assignment call)
    {
        MapPin pin = null;
        // Base on assignment type, find the correct pin template to create
        if (call is Crime || call is DayZeroAssignment)
        {
            if (GameManager.State.Day == 1)
            {
                pin = Instantiate(CrimePinFirstDayTemplate);
            }
            else
            {
                pin = Instantiate(CrimePinTemplate);
            }
        }
        else if (call is InvestigationAssignment)
        {
            pin = Instantiate(InvestigationPinTemplate);
        }
        else if (call is InvestigationArrest)
        {
            pin = Instantiate(ArrestPinTemplate);
        }
        else if (call is PlatinumSideQuest)
        {
            pin = Instantiate(PlatinumSideQuestPinTemplate);
        }
        else if (call is SideQuest)
        {
            if (((SideQuest)call).IsSilver)
            {
                pin = Instantiate(SilverSideQuestPinTemplate);
            }
            else
            {
                pin = Instantiate(SideQuestPinTemplate);
            }
        }
        else if (call is TacticsAssignment || call is GangTacticsArrest)
        {
            pin = Instantiate(TacticsPinTemplate);
        }
        else if (call is FriendAssignment || call is CureAlcoholismAssignment)
        {
            pin = Instantiate(FriendPinTemplate);
        }
        else if (call is AssaultObjectiveAssignment)
        {
            pin = Instantiate(AssaultPinTemplate);
        }
        else
        {
            throw new ApplicationException("Invalid assignment type to create a pin for: " + call);
        }

        // Initialize the pin
        pin.transform.SetParent(PinsRoot);
        // SetParent keeps the world transform by default, which can leave a scale other than one
        // under PinsRoot, so the local scale is reset.
        pin.transform.localScale = Vector3.one;
        // The offset is chosen before the pin is added to Pins, so the new pin does not count
        // against its own slot.
        pin.Initialize(call, GetOffsetIndex(call.Location.Id));
        Pins.Add(pin);

        // Sorting right after adding puts the new pin at its depth position among the existing
        // pins.
        SortPins();

        // The tutorial coroutine runs on this component, so it stops if this GameObject is
        // deactivated or destroyed.
        StartCoroutine(DoPinTutorial(call, pin));

        return pin;
    }

    /// <summary>
    /// Returns the lowest of four offset slots, 0 to 3, that no pin already at the same location
    /// uses. Example: pins there hold slots 0 and 2, so 1 and 3 remain and 1 is returned. With all
    /// four taken the list is empty and 0 is returned, so a fifth pin shares slot 0.
    /// </summary>
    private int GetOffsetIndex(string locationId)
    {
        tempOffsetIndices.Clear();
        for (int i = 0; i < 4; i++)
        {
            tempOffsetIndices.Add(i);
        }
        for (int i = 0; i < Pins.Count; i++)
        {
            var pin = Pins[i];
            string otherLocationId = pin.Call.Location.Id;
            if (otherLocationId == locationId)
            {
                tempOffsetIndices.Remove(pin.OffsetIndex);
            }
        }
        if (tempOffsetIndices.Count > 0)
        {
            return tempOffsetIndices[0];
        }
        return 0;
    }

    /// <summary>
    /// The id check at the end runs only after the chosen tutorial coroutine has finished.
    /// </summary>
    private IEnumerator DoPinTutorial(Assignment call, MapPin pin)
    {
        if (call is DayZeroAssignment)
        {
            yield return StartCoroutine(ShowDayZeroPinTutorial(call, pin));
        }
        else
        {
            yield return StartCoroutine(ShowNormalPinTutorial(call, pin));
        }

        // Pin tutorial is complete, can show the assignment window now
        if (call.Id == "SIDE0002")
        {
            // The call with this id gets its dispatch window forced open. ShowNormalPinTutorial
            // holds until ShowingPinTutorial clears, since ShowDispatchWindow would otherwise
            // return early.
            ShowDispatchWindow(call, true);
        }
    }

    /// <summary>
    /// The seen flag is written only in the final close callback, so a tutorial that never closes
    /// is shown again next time. This coroutine ends once its callbacks are registered, without
    /// waiting for the player.
    /// </summary>
    private IEnumerator ShowDayZeroPinTutorial(Assignment call, MapPin pin)
    {
        // Only show tutorial if it wasnt hidden
        if (GameSettings.Current.Tutorial.FirstPinTutorial)
        {
            yield break;
        }

        string message = TextDatabase.Localize("FirstPinTutorial");
        TutorialArrows arrow = TutorialArrows.Top;
        TutorialArrows secondArrow = TutorialArrows.TopLeftDiagonal;
        Vector2 secondArrowPosition = new Vector2(-814, 243);

        BaseWindowSingleton<TutorialMessageWindow>.PreloadWindow();

        ShowingPinTutorial = true;
        // Mouse input stays off through the delay and the focus animation and comes back only in
        // the last FocusObject callback, so the pin cannot be clicked before the message appears.
        InputManager.MouseInputAllowed = false;
        // During this delay LateUpdate calls UpdatePosition on the new pin, unless paused, before
        // its anchored position is read for the arrow.
        yield return new WaitForSeconds(1f);

        // Get pin position to point arrow at it
        Vector2 pinPosition = pin.GetComponent<RectTransform>().anchoredPosition;

        BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true, true, null);

        // Highlight the needed elements
        BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(pin.CallListItem.gameObject, false);
        BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(CallsTitle, false);
        BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(pin.gameObject, false, () =>
        {
            // Show the message afterwards
            InputManager.MouseInputAllowed = true;
            BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(message, arrow, pinPosition, false, () =>
            {
                BaseWindowSingleton<TutorialMessageWindow>.Instance.Close(() =>
                {
                    ShowingPinTutorial = false;
                    // Marked as seen and saved only after the message window has closed.
                    GameSettings.Current.Tutorial.FirstPinTutorial = true;
                    GameSettings.Current.Save();
                });
            }, secondArrow, secondArrowPosition);
        });
    }

    /// <summary>
    /// Each call type has its own seen flag, which is set and saved before anything is shown, so
    /// that type's tutorial does not appear again even if this one is interrupted. Call types
    /// without a branch produce no tutorial.
    /// </summary>
    private IEnumerator ShowNormalPinTutorial(Assignment call, MapPin pin)
    {
        string message = string.Empty;

        // Determine the assignment type and the message to show for it
        if (call is Crime)
        {
            // Intercept the tutorial, it was hidden
            if (GameSettings.Current.Tutorial.CrimePinTutorial)
            {
                yield break;
            }
            GameSettings.Current.Tutorial.CrimePinTutorial = true;
            GameSettings.Current.Save();

            message = TextDatabase.Localize("CIPPinTutorial1");
        }
        else if (call is PlatinumSideQuest)
        {
            // Intercept the tutorial, it was hidden
            if (GameSettings.Current.Tutorial.PlatinumPinTutorial)
            {
                yield break;
            }
            GameSettings.Current.Tutorial.PlatinumPinTutorial = true;
            GameSettings.Current.Save();

            message = TextDatabase.Localize("PlatinumPinTutorial");
        }
        else if (call is SideQuest)
        {
            // Intercept the tutorial, it was hidden
            if (GameSettings.Current.Tutorial.SideQuestPinTutorial)
            {
                yield break;
            }
            GameSettings.Current.Tutorial.SideQuestPinTutorial = true;
            GameSettings.Current.Save();

            message = TextDatabase.Localize("SideQuestPinTutorial");
        }
        else if (call is TacticsAssignment)
        {
            // Intercept the tutorial, it was hidden
            if (GameSettings.Current.Tutorial.TacticsPinTutorial)
            {
                yield break;
            }
            GameSettings.Current.Tutorial.TacticsPinTutorial = true;
            GameSettings.Current.Save();

            message = TextDatabase.Localize("TacticsPinTutorial");
        }
        else if (call is InvestigationAssignment)
        {
            // Intercept the tutorial, it was hidden
            if (GameSettings.Current.Tutorial.InvestigationPinTutorial)
            {
                yield break;
            }
            GameSettings.Current.Tutorial.InvestigationPinTutorial = true;
            GameSettings.Current.Save();

            message = TextDatabase.Localize("InvestigationPinTutorial");
        }
        else
        {
            // No tutorial for this call type
            yield break;
        }

        // Start arrow pin tutorial
        pin.StartTutorial();
        BaseWindowSingleton<TutorialMessageWindow>.PreloadWindow();

        // Set flag to stop all other tutorials opening
        ShowingPinTutorial = true;

        // Intercept the mouse input to prevent clicking on the pin before the tutorial ends
        InputManager.MouseInputAllowed = false;
        yield return new WaitForSeconds(1f);
        BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true, true, null);

        // Highlight the needed elements
        BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(pin.CallListItem.gameObject, false);
        BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(CallsTitle, false);
        BaseWindowSingleton<TutorialMessageWindow>.Instance.FocusObject(pin.gameObject, false);

        // Input returns as soon as the highlights are requested, rather than waiting for a focus
        // callback as the day-zero tutorial does.
        InputManager.MouseInputAllowed = true;
        BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(message, TutorialArrows.None, new Vector2(0f, -150), false, () =>
        {
            // On button pressed, dismiss the window
            BaseWindowSingleton<TutorialMessageWindow>.Instance.Close(() =>
            {
                // When window is hidden, it will show the selected pin tutorial
                // Wait a while and dismiss the pin tutorial
                pin.EndTutorial();
                // The one-second delay keeps ShowingPinTutorial set briefly after EndTutorial, so
                // no dispatch window can open in that time.
                CoroutineScheduler.Invoke(() => {
                    ShowingPinTutorial = false;
                }, 1f);
            });
        });

        // Holding here makes DoPinTutorial continue only after the flag has cleared.
        yield return new WaitWhile(() => ShowingPinTutorial);
    }

    /// <summary>
    /// Sort the map pins in relation to the map canvas position, for mouse input to work
    /// </summary>
    private void SortPins()
    {
        // Destroyed pins compare equal to null in Unity and are removed first; stepping i back
        // after RemoveAt keeps the next element from being skipped.
        for (int i = 0; i < Pins.Count; i++)
        {
            if (Pins[i] == null)
            {
                Pins.RemoveAt(i);
                i--;
            }
        }
        this.cameraForward = MapCamera.transform.forward;
        // Dropping the vertical component and renormalising measures depth along the ground plane,
        // so camera tilt does not change the order.
        cameraForward.y = 0f;
        cameraForward.Normalize();
        Pins.Sort(PinComparer);
        for (int i = 0; i < Pins.Count; i++)
        {
            // Sibling index follows the sorted order, so the nearest pin is drawn last and sits on
            // top for UI raycasts.
            Pins[i].transform.SetSiblingIndex(i);
        }
    }
    
    /// <summary>
    /// Orders pins farthest first; equal distances give 0.
    /// </summary>
    private int PinComparer(MapPin pin1, MapPin pin2)
    {
        float pin1CameraDistance = Vector3.Dot(pin1.transform.position - MapCamera.transform.position, cameraForward);
        float pin2CameraDistance = Vector3.Dot(pin2.transform.position - MapCamera.transform.position, cameraForward);
        // Depth is the pin's offset from the camera projected on the horizontal forward. Example:
        // depths 10 and 4 give 4.CompareTo(10) = -1, so the pin at depth 10 sorts first.
        return pin2CameraDistance.CompareTo(pin1CameraDistance);
    }

    private void Awake()
    {
        // The static methods use whichever Map woke last.
        instance = this;
        Pins = new List<MapPin>();
    }

    private void LateUpdate()
    {
        // While paused, pins keep their last positions and destroyed pins stay in the list until
        // play resumes.
        if (GameManager.IsPaused)
        {
            return;
        }
        for (int i = 0; i < Pins.Count; i++)
        {
            if (Pins[i] == null)
            {
                Pins.RemoveAt(i);
                i--;
            }
            else
            {
                Pins[i].UpdatePosition();
            }
        }
    }

    private void OnDestroy()
    {
        // Static state outlives this object, so the flags are cleared and mouse input restored in
        // case the map goes away while a window is opening or a tutorial is running.
        openingDispatchWindow = false;
        ShowingPinTutorial = false;
        InputManager.MouseInputAllowed = true;
    }
}
