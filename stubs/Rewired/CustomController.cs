// Stand-in for Rewired.CustomController (Rewired input plug-in): a controller fed by the game's own code, found by its tag; the values it is given reach no action.
namespace Rewired
{
    public class CustomController : Controller
    {
        public CustomController(string name, string tag)
            : base(ControllerType.Custom, name, tag)
        {
        }

        public void SetAxisValueById(int axisId, float value)
        {
        }

        public void SetButtonValueById(int buttonId, bool value)
        {
        }
    }
}
