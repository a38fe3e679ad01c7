/*
 * Wraps Rewired player 0 behind static queries for buttons, axes and the mouse, and keeps track of
 * which kind of device was last used so UI code can read CurrentDevice. One scene instance
 * supplies the UI input module and runs Update, which sends pointer-exit events on keyboard or
 * stick navigation and, at most every 0.1 s, looks at the last active controller to switch between
 * mouse/keyboard, PlayStation and Xbox modes. Static flags for exclusive focus, an exclusive
 * action and disabled gamepads change what the queries return, and loading a scene clears the
 * first two. Gamepad locking, vibration and map categories act directly on Rewired.
 */
using System.Collections.Generic;
using Rewired;
using Rewired.Integration.UnityUI;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Raised only for controllers of type Joystick, with the Rewired controller id.
    /// </summary>
    public static event Action<int> OnGamepadDisconnected;
    public static event Action<int> OnGamepadConnected;

    [SerializeField]
    private bool OverrideCurrentDevice;
    [SerializeField]
    private InputDevices DeviceOverride;
    /// <summary>
    /// DPI at which the EventSystem drag threshold is taken to be correct; FixDragThreshold scales
    /// the threshold from this value to the actual screen DPI.
    /// </summary>
    [SerializeField]
    private float BaseDPI = 72;
    [SerializeField]
    private RewiredStandaloneInputModule standaloneInputModule;

    private static InputMapCategories currentMapCategory;
    /// <summary>
    /// When this has a value, button queries for every other action return false.
    /// </summary>
    private static InputActions? exclusiveActionId;
    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy their own GameObject.
    /// </summary>
    private static InputManager instance;

    /// <summary>
    /// Selection from the previous frame, kept so Update can send it a pointer-exit once navigation
    /// moves the selection elsewhere.
    /// </summary>
    private GameObject selectedObject;

    public static GameObject ExclusiveFocusHolder { get; private set; }

    public static bool VibrationEnabled { get; set; }

    public static int GamepadId { get; private set; }
    public static ulong GamepadPlatformSpecificId { get; private set; }
    public static int SystemUserId { get; private set; }

    public static int NumAssignedGamepads
    {
        get
        {
            return ReInput.players.GetPlayer(0).controllers.joystickCount;
        }
    }

    public static InputMapCategories CurrentMapCategory
    {
        get
        {
            return currentMapCategory;
        }

        set
        {
            // When Rewired is not ready, SetMapCategory returns before storing the value, so the
            // getter keeps returning the old category.
            if (value == currentMapCategory)
            {
                return;
            }

            SetMapCategory(value);
        }
    }

    /// <summary>
    /// Unscaled time since the last device check, so pausing with timeScale 0 does not stop device
    /// switching.
    /// </summary>
    private static float timeSinceLastDeviceUpdate;
    private static bool mouseInputAllowed = true;
    /// <summary>
    /// Mouse position from the previous frame, used to tell real mouse movement from a stationary
    /// cursor.
    /// </summary>
    private static Vector3 previousMousePosition;
    private static Player player0;
    /// <summary>
    /// Turned off by DisabledGamepadControl and left off until EnableGamepadControls; while off,
    /// newly connected controllers are stripped again.
    /// </summary>
    private static bool gamepadControlsEnabled = true;

    public static bool MouseInputAllowed
    {
        get
        {
            return mouseInputAllowed;
        }
        set
        {
            if (mouseInputAllowed == value)
                return;

            mouseInputAllowed = value;

            // While on mouse/keyboard or touch, the input module takes the new value at once.
            if (CurrentDevice == InputDevices.MouseAndKeyboard || CurrentDevice == InputDevices.TouchScreen)
                StandaloneInputModule.allowMouseInput = value;
        }
    }

    private static RewiredStandaloneInputModule StandaloneInputModule
    {
        get
        {
            // Null until an instance has run Awake.
            if (instance == null)
                return null;

            return instance.standaloneInputModule;
        }
    }

    public static void GetExclusiveFocus(GameObject obj)
    {
        // The call still takes focus from the current holder; the error only records who held it.
        if (ExclusiveFocusHolder != null)
        {
            Debug.LogError("ExclusiveFocusHolder: " + ExclusiveFocusHolder.name);
        }
        ExclusiveFocusHolder = obj;
    }

    public static void ReleaseExclusiveFocus()
    {
        ExclusiveFocusHolder = null;
    }

    public static void SetExclusiveActionId(InputActions actionId)
    {
        exclusiveActionId = actionId;
    }

    public static void ReleaseExclusiveActionId()
    {
        exclusiveActionId = null;
    }

    public static bool GetButton(InputActions button)
    {
        // Example: after SetExclusiveActionId(InputActions.Horizontal),
        // GetButton(InputActions.Vertical) is false even while it is held.
        if (exclusiveActionId != null && button != exclusiveActionId.GetValueOrDefault())
        {
            return false;
        }

        if (!ReInput.isReady) return false;

        return ReInput.players.GetPlayer(0).GetButton((int)button);
    }

    public static bool GetButtonDown(InputActions button)
    {
        if (exclusiveActionId != null && button != exclusiveActionId.GetValueOrDefault())
        {
            return false;
        }

        if (!ReInput.isReady) return false;

        return ReInput.players.GetPlayer(0).GetButtonDown((int)button);
    }

    public static bool GetNegativeButtonDown(InputActions button)
    {
        if (exclusiveActionId != null && button != exclusiveActionId.GetValueOrDefault())
        {
            return false;
        }

        if (!ReInput.isReady) return false;

        return ReInput.players.GetPlayer(0).GetNegativeButtonDown((int)button);
    }


    public static float GetAxis(InputActions axis)
    {
        // Without Rewired, the legacy Input Manager axis with the same name as the enum member is
        // used.
        if (!ReInput.isReady)
            return UnityEngine.Input.GetAxis(axis.ToString());

        return ReInput.players.GetPlayer(0).GetAxis((int)axis);
    }

    public static float GetAxisRaw(InputActions axis)
    {
        if (!ReInput.isReady)
            return UnityEngine.Input.GetAxisRaw(axis.ToString());

        return ReInput.players.GetPlayer(0).GetAxisRaw((int)axis);
    }

    /// <summary>
    /// Each component is -1, 0 or 1 on the frame a direction is first pressed; the negative checks
    /// run second, so they win when both fire in one frame, and the exclusive-action filter applies
    /// because GetButtonDown is used.
    /// </summary>
    public static Vector2 GetAxis2DDown()
    {
        if (!ReInput.isReady) return Vector2.zero;

        var value = Vector2.zero;
        if (GetButtonDown(InputActions.Horizontal))
            value.x = 1;
        if (GetNegativeButtonDown(InputActions.Horizontal))
            value.x = -1;
        if (GetButtonDown(InputActions.Vertical))
            value.y = 1;
        if (GetNegativeButtonDown(InputActions.Vertical))
            value.y = -1;

        return value;
    }

    public static Vector2 GetAxis2D()
    {
        if (!ReInput.isReady) return Vector2.zero;


        // Reads the Rewired actions by name, so the exclusive-action filter does not apply here.
        return ReInput.players.GetPlayer(0).GetAxis2D("Horizontal", "Vertical");
    }

    public static bool AnyButtonDown
    {
        get
        {
            bool playerAnyButton = ReInput.isReady ? ReInput.players.GetPlayer(0).GetAnyButtonDown() : UnityEngine.Input.anyKeyDown;

            // Left and right mouse buttons count even when Rewired does not report them.
            return playerAnyButton || UnityEngine.Input.GetMouseButtonDown(0) || UnityEngine.Input.GetMouseButtonDown(1);
        }
    }

    public static bool AnyButton
    {
        get
        {
            bool playerAnyButton = ReInput.isReady ? ReInput.players.GetPlayer(0).GetAnyButton() : UnityEngine.Input.anyKey;

            return playerAnyButton || UnityEngine.Input.GetMouseButton(0) || UnityEngine.Input.GetMouseButton(1);
        }
    }

    public static Vector3 MousePosition
    {
        get
        {
            return Input.mousePosition;
        }
    }

    public static bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public static InputDevices CurrentDevice { get; internal set; }

    public static bool UsingGamepad
    {
        get
        {
            return CurrentDevice == InputDevices.PlayStationController
                || CurrentDevice == InputDevices.XboxController
                || CurrentDevice == InputDevices.NintendoController;
        }
    }

    public static bool HasTouchScreen
    {
        get
        {
            // Also true for the Nintendo controller, not only for TouchScreen.
            return CurrentDevice == InputDevices.TouchScreen || CurrentDevice == InputDevices.NintendoController;
        }
    }

    public static void Vibrate(float leftMotorValue, float rightMotorValue)
    {
        if (!VibrationEnabled)
            return;

        if (!ReInput.isReady) return;

        // Uses the last active controller of any player, and does nothing if that is a keyboard or
        // mouse rather than a joystick.
        var joystick = ReInput.controllers.GetLastActiveController() as Joystick;
        if (joystick as Joystick != null)
        {
            joystick.SetVibration(leftMotorValue, rightMotorValue);
        }
    }

    /// <summary>
    /// Unlike Vibrate, ignores VibrationEnabled and stops every vibration-capable joystick assigned
    /// to player 0.
    /// </summary>
    public static void StopVibration()
    {
        if (!ReInput.isReady) return;

        var joysticks = ReInput.players.GetPlayer(0).controllers.Joysticks;
        foreach (var joystick in joysticks)
        {
            if (!joystick.supportsVibration)
                continue;

            joystick.StopVibration();
        }
    }

    public static void UnlockAllGamepads()
    {
        // On desktop players this does nothing; on other platforms it turns on auto-assign and
        // gives every joystick to player 0.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            return;
        }

        ReInput.configuration.autoAssignJoysticks = true;
        var player = ReInput.players.GetPlayer(0);
        var joysticks = ReInput.controllers.Joysticks;
        foreach (var joystick in joysticks)
        {
            player.controllers.AddController(joystick, true);
        }
    }

    /// <summary>
    /// Outside desktop players, keeps only the last active controller, or preferredId when there is
    /// none, and removes every other connected joystick from player 0. Example: with no last
    /// controller and the default -1, no joystick id matches, so all connected joysticks are
    /// removed. Auto-assign is then turned off so new joysticks are not added, and SetMapCategory
    /// re-applies the current category.
    /// </summary>
    public static void LockGamepadToLastOneUsed(int preferredId = -1)
    {
        if (!ReInput.isReady) return;

        var player = ReInput.players.GetPlayer(0);

        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            return;
        }

        var lastController = player.controllers.GetLastActiveController();
        if (lastController == null)
        {
            Debug.Log("lastController == null");
        }

        GamepadId = lastController != null ? lastController.id : preferredId;

        Debug.Log("locking controller to: " + GamepadId);

        var joysticks = ReInput.controllers.Joysticks;
        foreach (var item in joysticks)
        {
            if (!item.isConnected)
                continue;

            if (item.id != GamepadId)
                player.controllers.RemoveController(item);
        }

        ReInput.configuration.autoAssignJoysticks = false;

        SetMapCategory(currentMapCategory);
    }

    public static void DisabledGamepadControl()
    {
        // Set before the readiness check so the choice persists; Awake and OnControllerConnected
        // apply it again once Rewired can act on it.
        gamepadControlsEnabled = false;

        if (!ReInput.isReady) return;


        var joysticks = ReInput.controllers.Joysticks;
        foreach (var joystick in joysticks)
        {
            ReInput.controllers.RemoveControllerFromAllPlayers(joystick, true);
        }

        var customcontrollers = ReInput.controllers.CustomControllers;
        foreach (var controller in customcontrollers)
        {
            ReInput.controllers.RemoveControllerFromAllPlayers(controller, true);
        }

        SetCurrentDeviceToMouseAndKeyboard();
    }

    public static void EnableGamepadControls()
    {
        if (gamepadControlsEnabled)
            return;

        gamepadControlsEnabled = true;

        // Resets Rewired as a whole instead of re-adding the controllers that were removed.
        ReInput.Reset();
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        // Controller events are subscribed only if Rewired is ready when this Awake runs.
        if (ReInput.isReady)
        {
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
            ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

            if (!gamepadControlsEnabled)
                DisabledGamepadControl();
        }
        else
        {
            Debug.LogError("Rewired input is not initialized!");
        }

        // On desktop players, the input module may take touch and mouse input together.
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer)
        {
            standaloneInputModule.allowMouseInputIfTouchSupported = true;
            standaloneInputModule.allowTouchInput = true;
        }

        SceneManager.sceneLoaded += SceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneLoaded;
    }

    private void OnControllerPreDisconnect(ControllerStatusChangedEventArgs obj)
    {
        Debug.Log("OnControllerPreDisconnect id: " + obj.controllerId + " type: " + obj.controllerType);
    }

    private void OnControllerDisconnected(ControllerStatusChangedEventArgs obj)
    {
        Debug.LogError("OnControllerDisconnected id: " + obj.controllerId + " type: " + obj.controllerType);

        if (obj.controllerType == ControllerType.Joystick && OnGamepadDisconnected != null)
        {
            OnGamepadDisconnected(obj.controllerId);
        }
    }

    private void OnControllerConnected(ControllerStatusChangedEventArgs obj)
    {
        Debug.Log("OnControllerConnected id: " + obj.controllerId + " type: " + obj.controllerType);

        // A controller connected while gamepads are disabled is removed again at once, and
        // OnGamepadConnected is not raised.
        if (!gamepadControlsEnabled)
        {
            DisabledGamepadControl();
            return;
        }

        if (obj.controllerType == ControllerType.Joystick && OnGamepadConnected != null)
        {
            OnGamepadConnected(obj.controllerId);
        }
    }

    private void SceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Clears the exclusive holder and action on every scene load, so a holder left by the
        // previous scene cannot keep blocking input.
        if (ExclusiveFocusHolder != null)
        {
            ReleaseExclusiveFocus();
        }

        ReleaseExclusiveActionId();
    }

    void Start()
    {
        FixDragThreshold();

        // Sets the starting device from the platform; on the consoles the mouse is also turned off
        // and the cursor hidden.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                CurrentDevice = InputDevices.TouchScreen;
                break;
            case RuntimePlatform.PS4:
                CurrentDevice = InputDevices.PlayStationController;
                DisableMouseInput();
                break;
            case RuntimePlatform.XboxOne:
                CurrentDevice = InputDevices.XboxController;
                DisableMouseInput();
                break;
            case RuntimePlatform.Switch:
                CurrentDevice = InputDevices.NintendoController;
                DisableMouseInput();
                break;
            default:
                SetCurrentDeviceToMouseAndKeyboard();
                break;
        }
    }

    private void FixDragThreshold()
    {
        if (EventSystem.current == null)
            return;

        var dpi = Screen.dpi;
        // Screen.dpi is 0 when Unity cannot determine it, and the threshold is then left
        // unchanged.
        if (dpi == 0)
            return;

        // Example: a threshold of 10 on a 144 DPI screen with BaseDPI 72 becomes RoundToInt(10 *
        // 144 / 72) = 20 pixels.
        var newDragThreshold = Mathf.RoundToInt(EventSystem.current.pixelDragThreshold * dpi / BaseDPI);
        Debug.Log("Current Disply DPI: " + dpi);
        Debug.Log("Setting drag threshold to: " + newDragThreshold);
        EventSystem.current.pixelDragThreshold = newDragThreshold;
    }

    void Update()
    {
        // handle has pressed event manually
        if (EventSystem.current != null && CurrentMapCategory != InputMapCategories.Tactics)
        {
            // When navigation input above 0.4 moves the selection, the old selected object gets a
            // pointer-exit so it leaves its highlighted state; the Tactics category skips this.
            if (Mathf.Abs(GetAxisRaw(InputActions.Horizontal)) > 0.4f ||
                Mathf.Abs(GetAxisRaw(InputActions.Vertical)) > 0.4f)
            {
                if (selectedObject != null && selectedObject != EventSystem.current.currentSelectedGameObject)
                {
                    PointerEventData pointer = new PointerEventData(EventSystem.current);
                    ExecuteEvents.Execute(selectedObject, pointer, ExecuteEvents.pointerExitHandler);
                }
            }

            selectedObject = EventSystem.current.currentSelectedGameObject;
        }

        // The inspector override is applied every frame and replaces detection completely.
        if (OverrideCurrentDevice)
        {
            CurrentDevice = DeviceOverride;
            if (CurrentDevice == InputDevices.MouseAndKeyboard)
                SetCurrentDeviceToMouseAndKeyboard();
            else
                DisableMouseInput();

            return;
        }

        UpdateCurrentDevice();
    }

    private static void UpdateCurrentDevice()
    {
        // Device checks run at most every 0.1 s; in the frames between, only the mouse position is
        // recorded.
        timeSinceLastDeviceUpdate += Time.unscaledDeltaTime;
        if (timeSinceLastDeviceUpdate < 0.1f)
        {
            if (UnityEngine.Input.mousePresent)
                previousMousePosition = UnityEngine.Input.mousePosition;

            return;
        }

        timeSinceLastDeviceUpdate = 0;
        if (!ReInput.isReady)
            return;

        var controller = ReInput.controllers.GetLastActiveController();
        if (controller == null || !controller.isConnected)
            return;

        // currently look for inputs from both mouse and gamepads
        switch (controller.type)
        {
            case ControllerType.Keyboard:
                if (CurrentDevice != InputDevices.MouseAndKeyboard)
                {
                    SetCurrentDeviceToMouseAndKeyboard();
                }
                break;

            case ControllerType.Mouse:
                // The mouse counts only when a button is held or it moved more than one pixel
                // since the last frame: a move of (1,1) gives a squared length of 2 and switches,
                // while (1,0) gives 1 and does not.
                if (UnityEngine.Input.GetMouseButton(0)
                    || UnityEngine.Input.GetMouseButton(1)
                    || Vector3.SqrMagnitude(UnityEngine.Input.mousePosition - previousMousePosition) > 1)
                {
                    previousMousePosition = UnityEngine.Input.mousePosition;
                    SetCurrentDeviceToMouseAndKeyboard();
                }

                break;

            case ControllerType.Joystick:
                if (!gamepadControlsEnabled)
                    break;

                // Uses player 0's last active controller rather than the global one, and stops
                // here when that is not a joystick.
                var joystick = ReInput.players.GetPlayer(0).controllers.GetLastActiveController() as Joystick;
                if (joystick == null)
                    break;

                // Any button switches at once; a stick must be deflected past a magnitude of 0.5
                // so that small drift does not count.
                if (joystick.GetAnyButton())
                    SetCurrentDeviceByJoystic(joystick);
                else
                {
                    var analogAxisPlayer = joystick.GetAxis2DRaw(0);

                    // We add a little delta to stop the push stick noise
                    if (analogAxisPlayer != Vector2.zero && Mathf.Abs(analogAxisPlayer.magnitude) > 0.5f)
                        SetCurrentDeviceByJoystic(joystick);
                    else
                        break;
                }

                break;

            case ControllerType.Custom:
                break;
        }
    }

    private static void DoPlatformSpecificTasks()
    {
        if (!ReInput.isReady) return;

        if (player0 == null)
            player0 = ReInput.players.GetPlayer(0);
        if (player0 == null) return;

        var controller = player0.controllers.GetLastActiveController();
        if (controller == null || !controller.isConnected) return;

    }

    // platform specific methods for setting the device

    private static void SetCurrentDeviceToMouseAndKeyboard()
    {
        CustomCursor.MouseInputEnabled();
        CurrentDevice = InputDevices.MouseAndKeyboard;
        // Restores mouse use from the MouseInputAllowed flag rather than forcing it on, so a
        // caller's earlier false still holds after switching back.
        StandaloneInputModule.allowMouseInput = mouseInputAllowed;
    }

    private static void SetCurrentDeviceByJoystic(Joystick joystick)
    {
        GamepadId = joystick.id;

        // The device comes from the lowercased joystick name: names containing "dualshock" give
        // PlayStation, and names containing "xinput" or "xbox" give Xbox.
        var joystickName = joystick.name.ToLower();
        if (joystickName.Contains("dualshock"))
        {
            DisableMouseInput();
            CurrentDevice = InputDevices.PlayStationController;
        }
        else if (joystickName.Contains("xinput") || joystickName.Contains("xbox"))
        {
            DisableMouseInput();
            CurrentDevice = InputDevices.XboxController;
        }
        else
        {
            // A joystick with any other name is taken away from all players and the device falls
            // back to mouse and keyboard.
            ReInput.controllers.RemoveControllerFromAllPlayers(joystick, true);
            SetCurrentDeviceToMouseAndKeyboard();
        }

        DisableMouseInput();
    }

    /// <summary>
    /// Turns the mouse off in the input module without changing mouseInputAllowed, so
    /// SetCurrentDeviceToMouseAndKeyboard can restore the previous setting.
    /// </summary>
    private static void DisableMouseInput()
    {
        CustomCursor.MouseInputDisabled();
        StandaloneInputModule.allowMouseInput = false;
        Cursor.visible = false;
    }

    private static void SetMapCategory(InputMapCategories value)
    {
        if (!ReInput.isReady) return;

        var player = ReInput.players.GetPlayer(0);
        var categories = InputMapCategoriesExtensions.GetValues();
        var valueInt = (int)value;
        // Uses each enum value as a Rewired map category id and enables only the maps whose id
        // matches the chosen value, disabling all other categories for player 0.
        for (int i = 0; i < categories.Count; i++)
        {
            var key = (int)categories[i];
            player.controllers.maps.SetMapsEnabled(valueInt == key, key);
        }

        currentMapCategory = value;
    }
}
