// Stand-in for Rewired.Joystick (Rewired input plug-in): a gamepad handed to ReInput.controllers.ConnectController; no button or stick is ever pressed, and no motor runs.
using UnityEngine;

namespace Rewired
{
    public class Joystick : Controller
    {
        public Joystick(string name)
            : base(ControllerType.Joystick, name, null)
        {
        }

        public bool supportsVibration
        {
            get { return true; }
        }

        public bool GetAnyButton()
        {
            return false;
        }

        public Vector2 GetAxis2DRaw(int index)
        {
            return Vector2.zero;
        }

        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
        }

        public void StopVibration()
        {
        }
    }
}
