// Stand-in for Rewired.ReInput (Rewired input plug-in): ready at once; holds the players the game asks for, each with keyboard and mouse and no joystick, and raises the controller events when a controller is connected or disconnected through ReInput.controllers.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

        // Raised by Rewired's own input update; no input update runs here.
        public static event Action InputSourceUpdateEvent;

        public static bool isReady
        {
            get { return true; }
        }

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static ControllerHelper controllers { get; } = new ControllerHelper();

        public static ConfigHelper configuration { get; } = new ConfigHelper();

        /// <summary>
        /// Puts the configuration back to its defaults and gives every connected joystick and
        /// custom controller that no player holds back to player 0.
        /// </summary>
        public static void Reset()
        {
            configuration.autoAssignJoysticks = true;
            Player player = players.GetPlayer(0);
            foreach (Controller controller in controllers.Connected)
            {
                if (controller.type != ControllerType.Joystick && controller.type != ControllerType.Custom)
                    continue;
                if (!players.IsAssigned(controller))
                    player.controllers.AddController(controller, false);
            }
        }

        public class PlayerHelper
        {
            private readonly SortedDictionary<int, Player> players = new SortedDictionary<int, Player>();

            internal PlayerHelper()
            {
            }

            /// <summary>
            /// A player is made the first time it is asked for, with the keyboard and the mouse.
            /// </summary>
            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!players.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    player.controllers.AddController(controllers.Keyboard, false);
                    player.controllers.AddController(controllers.Mouse, false);
                    players.Add(playerId, player);
                }
                return player;
            }

            internal IEnumerable<Player> All
            {
                get { return players.Values; }
            }

            internal bool IsAssigned(Controller controller)
            {
                foreach (Player player in players.Values)
                {
                    if (player.controllers.Contains(controller))
                        return true;
                }
                return false;
            }
        }

        public class ControllerHelper
        {
            private readonly List<Controller> connected = new List<Controller>();
            private readonly List<Joystick> joysticks = new List<Joystick>();
            private readonly List<CustomController> customControllers = new List<CustomController>();

            internal ControllerHelper()
            {
                Keyboard = new Controller(ControllerType.Keyboard, "Keyboard", null) { isConnected = true };
                Mouse = new Controller(ControllerType.Mouse, "Mouse", null) { isConnected = true };
                connected.Add(Keyboard);
                connected.Add(Mouse);
            }

            internal Controller Keyboard { get; }

            internal Controller Mouse { get; }

            internal IList<Controller> Connected
            {
                get { return connected.AsReadOnly(); }
            }

            public IList<Joystick> Joysticks
            {
                get { return joysticks.AsReadOnly(); }
            }

            public IList<CustomController> CustomControllers
            {
                get { return customControllers.AsReadOnly(); }
            }

            // Only input makes a controller active, and none comes.
            public Controller GetLastActiveController()
            {
                return null;
            }

            public void RemoveControllerFromAllPlayers(Controller controller, bool includeSystemPlayer)
            {
                foreach (Player player in players.All)
                    player.controllers.RemoveController(controller);
            }

            /// <summary>
            /// Connects a joystick or custom controller, as when a device is plugged in: it gets
            /// the next id of its type, player 0 gets it (a joystick only while joysticks are
            /// auto-assigned), and ControllerConnectedEvent is raised.
            /// </summary>
            public void ConnectController(Controller controller)
            {
                if (controller.isConnected)
                    return;

                int nextId = 0;
                foreach (Controller other in connected)
                {
                    if (other.type == controller.type && other.id >= nextId)
                        nextId = other.id + 1;
                }
                controller.id = nextId;
                controller.isConnected = true;
                connected.Add(controller);
                if (controller is Joystick joystick)
                    joysticks.Add(joystick);
                if (controller is CustomController customController)
                    customControllers.Add(customController);

                if (controller.type == ControllerType.Custom || configuration.autoAssignJoysticks)
                    players.GetPlayer(0).controllers.AddController(controller, false);

                ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(controller.id, controller.type));
            }

            /// <summary>
            /// Disconnects a controller connected with ConnectController, as when a device is
            /// unplugged: ControllerPreDisconnectEvent is raised, every player loses it, then
            /// ControllerDisconnectedEvent is raised.
            /// </summary>
            public void DisconnectController(Controller controller)
            {
                if (!connected.Contains(controller) || controller == Keyboard || controller == Mouse)
                    return;

                var args = new ControllerStatusChangedEventArgs(controller.id, controller.type);
                ControllerPreDisconnectEvent?.Invoke(args);

                RemoveControllerFromAllPlayers(controller, true);
                connected.Remove(controller);
                if (controller is Joystick joystick)
                    joysticks.Remove(joystick);
                if (controller is CustomController customController)
                    customControllers.Remove(customController);
                controller.isConnected = false;

                ControllerDisconnectedEvent?.Invoke(args);
            }
        }

        public class ConfigHelper
        {
            internal ConfigHelper()
            {
            }

            public bool autoAssignJoysticks { get; set; } = true;
        }
    }
}
