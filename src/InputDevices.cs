/// <summary>
/// Input device kinds, with MouseAndKeyboard as the default value 0.
/// </summary>
public enum InputDevices
{
    MouseAndKeyboard,
    XboxController,
    PlayStationController,
    TouchScreen,
    NintendoController
}
