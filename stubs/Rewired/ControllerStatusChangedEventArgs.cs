// Stand-in for Rewired.ControllerStatusChangedEventArgs (Rewired input plug-in): which controller was connected or disconnected.
namespace Rewired
{
    public class ControllerStatusChangedEventArgs
    {
        internal ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType)
        {
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public int controllerId { get; }

        public ControllerType controllerType { get; }
    }
}
