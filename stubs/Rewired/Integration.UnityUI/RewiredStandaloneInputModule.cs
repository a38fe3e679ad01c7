// Stand-in for Rewired.Integration.UnityUI.RewiredStandaloneInputModule (Rewired input plug-in): the UI input module; keeps which pointer kinds it allows.
namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : UnityEngine.MonoBehaviour
    {
        public bool allowMouseInput { get; set; } = true;

        public bool allowMouseInputIfTouchSupported { get; set; } = true;

        public bool allowTouchInput { get; set; } = true;
    }
}
