// Stand-in for Rewired.ControllerType (Rewired input plug-in): the kinds of input device.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom,
    }
}
