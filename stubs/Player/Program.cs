// The start (Unity player): loads scene 0 and runs frames, 60 a second, until Application.Quit or --frames N.
// A typed line "Type.Method" calls that public method on the active component of that type, as a button wired to it would;
// "press Action" (an InputActions name, e.g. "press Submit") presses that action's key for a frame, "press Key" (any other
// name, e.g. "press F12") that key of the keyboard; "mouse X Y" moves the mouse to that point of the screen (pixels from the
// bottom left); "click" clicks the mouse where it rests; "click NAME [N]" clicks the (N-th) active object of that name or path;
// "hold NAME [SECONDS]" holds the mouse button down on it (a hold-to-fill button); "drag NAME TARGET" drags it onto the target; "type TEXT" types into the focused input field;
// "wait SECONDS" waits that long; "look" lists what can be clicked. A line waits, up to 30 s, while the screen fades and until its target is there.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using StandIn;
using Pointer = StandIn.Pointer;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = -1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--frames" && i + 1 < args.Length)
                {
                    frames = int.Parse(args[++i]);
                }
            }

            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Lines.Enqueue(line.Trim());
                }
            });
            reader.IsBackground = true;
            reader.Start();

            SceneTable.Install();
            Engine.LoadScene(0);
            Stopwatch clock = Stopwatch.StartNew();
            Engine.Run(frames, () =>
            {
                Tick();
                int wait = (int)(Time.frameCount * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            });
            return 0;
        }

        /// <summary>The typed or piped lines not yet played.</summary>
        public static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        /// <summary>The line being played (it waits for the fade's end and its target), how many frames it has waited, and for how many its target has shown.</summary>
        private static string command;
        private static int waited, seen;

        /// <summary>How many frames a target shows before the player clicks it, and how many he waits for a disabled one to light up.</summary>
        private const int SeenFrames = 30, DisabledFrames = 600;

        /// <summary>True while no line waits or plays and none is left.</summary>
        public static bool Idle
        {
            get { return command == null && held == null && Time.frameCount >= releaseFrame && Lines.IsEmpty; }
        }

        /// <summary>Between two frames: a held button goes up when its time is over, then the next line plays once the fade has
        /// ended and its target is there; after its last try a line says why it is dropped.</summary>
        public static void Tick()
        {
            if (held != null && Time.frameCount >= releaseFrame)
            {
                Pointer.Release(held, heldPress);
                held = null;
            }
            if (held == null && command == null && Time.frameCount >= releaseFrame && Lines.TryDequeue(out command))
            {
                waited = 0;
                seen = 0;
            }
            if (!string.IsNullOrEmpty(command) && (Fading() || !Call(command, false)) && ++waited < WaitFrames)
            {
                return;
            }
            if (!string.IsNullOrEmpty(command) && waited >= WaitFrames)
            {
                Call(command, true);
            }
            command = null;
        }

        /// <summary>
        /// The screen fades, or it waits for the fade-in that ScreenFade starts a moment after a load (a fade-out begun before that
        /// would be dropped by it); a message shown on the black screen (a save that can't be read) takes the player's lines.
        /// </summary>
        private static bool Fading()
        {
            return ScreenFade.IsFading && !ScreenFade.FullscreenMessageVisible || Engine.RunsCoroutine(UnityEngine.Object.FindObjectOfType<ScreenFade>());
        }

        /// <summary>A window's (or the radial menu's) controls take the pointer once it has opened completely, as its opening animation ends.</summary>
        private static bool Opened(GameObject control)
        {
            BaseWindow window = control.GetComponentInParent<BaseWindow>();
            RadialMenu menu = control.GetComponentInParent<RadialMenu>();
            return (window == null || (window.CompletelyOpen && !window.Closing)) && (menu == null || menu.CompletelyOpen);
        }

        /// <summary>A window still closes, or a pin's tutorial ends after its window: the player watches it go before he clicks (the game may still hold back what it covered).</summary>
        private static bool Closing(bool lastTry)
        {
            return (WindowManager.LastWindowClosing != null || Map.ShowingPinTutorial && !TutorialMessageWindow.ShowingMapPinTutorial) && !lastTry;
        }

        /// <summary>Where the battle's camera was in the frame before, and for how many frames the battle has taken input.</summary>
        private static Vector3 lastCamera;
        private static int readyFrames;

        /// <summary>
        /// A click on the battle map waits, as the player watches for it, until the battle takes his input: his turn, no unit
        /// acting, no menu, window or banner open, the camera still (so the cell under the mouse is the one he sees there), for
        /// half a second, as long as he takes to see it.
        /// </summary>
        private static bool BattleTakesInput()
        {
            Battle battle = UnityEngine.Object.FindObjectOfType<Battle>();
            if (battle == null || !battle.GameStarted || battle.GameEnded)
            {
                return true;
            }
            PlayerBattlePhase players = battle.PhaseController.PlayerPhase;
            Vector3 camera = battle.CameraController.transform.position;
            bool still = camera == lastCamera;
            lastCamera = camera;
            readyFrames = still && players.IsActive && !players.IsPrepairing && !players.AnyUnitExecutingAction && !Enumerable.Range(0, players.UnitsCount).Any(i => players[i].IsMoving) && battle.InputManager.CanPlayerAct && !battle.TacticsUI.ModalUIVisible
                && !WindowManager.AnyWindowOpen && !battle.CameraController.IsDoingZoom && !battle.TacticsUI.Banner.IsVisible ? readyFrames + 1 : 0;
            return readyFrames > SeenFrames;
        }

        /// <summary>How many frames a line waits for the fade's end and its target (30 s).</summary>
        private const int WaitFrames = 1800;

        /// <summary>What a "hold" line keeps the mouse button down on, the object that took the press, and when it goes up (or a "wait" ends).</summary>
        private static GameObject held, heldPress;
        private static int releaseFrame;

        /// <summary>
        /// Calls Type.Method on the active component of that type; "press Action" presses that input action's key ("press Key" a
        /// key), "mouse X Y" moves the mouse, "click" clicks it, "click NAME [N]" clicks that object, "hold NAME [SECONDS]" holds
        /// the mouse button down on it, "drag NAME TARGET" drags it onto the target, "type TEXT" types, "wait SECONDS" waits. False when its target is not there yet (said only on the last try).
        /// </summary>
        public static bool Call(string command, bool lastTry = true)
        {
            if (command == "click")
            {
                if (!BattleTakesInput())
                {
                    if (lastTry)
                    {
                        Console.WriteLine("The battle takes no input now: " + command);
                    }
                    return false;
                }
                Console.WriteLine("> click");
                Engine.Click(0);
                // The button goes down in the next frame and up in the one after: the next line waits till it is up (the mouse
                // stays put, or the click would be a drag), and the next click till the battle is ready again.
                releaseFrame = Time.frameCount + 2;
                readyFrames = 0;
                return true;
            }
            if (command.StartsWith("click ") || command.StartsWith("hold "))
            {
                // "click NAME [N]": the N-th object of that name; "hold NAME [SECONDS]": the button stays down that long (2 s).
                string name = command.Substring(command.IndexOf(' ') + 1).Trim();
                int space = name.LastIndexOf(' ');
                float number;
                if (space < 0 || !float.TryParse(name.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    number = command.StartsWith("hold ") ? 2f : 1f;
                }
                else
                {
                    name = name.Substring(0, space);
                }
                int n = command.StartsWith("hold ") ? 1 : (int)number;
                List<GameObject> found = Pointer.Find(name).Where(Opened).ToList();
                if (found.Count < n || Closing(lastTry))
                {
                    if (lastTry)
                    {
                        Console.WriteLine("No active " + name + (n > 1 ? " (" + n + " wanted, " + found.Count + " found)" : ""));
                    }
                    // Gone again (a message between its pages): he clicks once he has seen it back.
                    seen = 0;
                    return false;
                }
                if (++seen < SeenFrames)
                {
                    // The player clicks what he has seen appear: half a second after it shows.
                    return false;
                }
                Selectable selectable = found[n - 1].GetComponent<Selectable>();
                if (selectable != null && !selectable.IsInteractable() && seen < DisabledFrames)
                {
                    // A greyed-out control is watched a while (10 s) for it to light up; then the click goes in, and is refused.
                    return false;
                }
                Console.WriteLine("> " + command + (selectable != null && !selectable.IsInteractable() ? " (not interactable)" : ""));
                if (command.StartsWith("hold "))
                {
                    held = found[0];
                    heldPress = Pointer.Press(held);
                    releaseFrame = Time.frameCount + (int)(number * 60);
                }
                else
                {
                    Pointer.Click(found[n - 1]);
                }
                return true;
            }
            if (command.StartsWith("drag "))
            {
                // "drag NAME TARGET": the mouse goes down on NAME, moves onto TARGET and lets go there (a frame dropped on a slot).
                string[] names = command.Substring(5).Trim().Split(' ');
                if (names.Length != 2)
                {
                    Console.WriteLine("drag NAME TARGET expected: " + command);
                    return true;
                }
                List<GameObject> from = Pointer.Find(names[0]).Where(Opened).ToList();
                List<GameObject> to = Pointer.Find(names[1]).Where(Opened).ToList();
                if (from.Count == 0 || to.Count == 0 || Closing(lastTry))
                {
                    if (lastTry)
                    {
                        Console.WriteLine("No active " + (from.Count == 0 ? names[0] : names[1]));
                    }
                    // Gone again (a message between its pages): he clicks once he has seen it back.
                    seen = 0;
                    return false;
                }
                if (++seen < SeenFrames)
                {
                    return false;
                }
                Console.WriteLine("> " + command);
                Pointer.Drag(from[0], to[0]);
                return true;
            }
            if (command == "look")
            {
                foreach (string line in Pointer.Look())
                {
                    Console.WriteLine("  " + line);
                }
                return true;
            }
            if (command.StartsWith("wait "))
            {
                // "wait SECONDS": the next line waits that long (game time), as a player waits for what the screen shows.
                float seconds;
                if (float.TryParse(command.Substring(5).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    releaseFrame = Time.frameCount + (int)(seconds * 60);
                }
                return true;
            }
            if (command.StartsWith("type "))
            {
                if (!Pointer.Type(command.Substring(5)))
                {
                    if (lastTry)
                    {
                        Console.WriteLine("No input field has the focus: " + command);
                    }
                    return false;
                }
                Console.WriteLine("> " + command);
                return true;
            }
            if (command.StartsWith("mouse "))
            {
                string[] xy = command.Substring(6).Trim().Split(' ');
                float x, y;
                if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Console.WriteLine("> " + command);
                    Engine.MousePosition = new Vector3(x, y, 0f);
                }
                else
                {
                    Console.WriteLine("mouse X Y expected: " + command);
                }
                return true;
            }
            if (command.StartsWith("press "))
            {
                InputActions action;
                if (Enum.TryParse(command.Substring(6).Trim(), out action))
                {
                    Console.WriteLine("> " + command);
                    Rewired.ReInput.players.GetPlayer(0).Press((int)action);
                }
                else
                {
                    // Any other name is a key of the keyboard, as Unity names it (F12, F5, Tab, ...).
                    Console.WriteLine("> " + command);
                    Engine.PressKey(command.Substring(6).Trim());
                }
                return true;
            }
            int dot = command.LastIndexOf('.');
            if (dot <= 0)
            {
                Console.WriteLine("Type.Method expected: " + command);
                return true;
            }
            Type type;
            try
            {
                type = AssetReader.FindType(command.Substring(0, dot));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return true;
            }
            UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == command.Substring(dot + 1) && m.GetParameters().All(p => p.IsOptional));
            if (target == null || method == null)
            {
                if (lastTry || method == null)
                {
                    Console.WriteLine("No active " + command);
                }
                return method == null;
            }
            if (target is Component && !Pointer.ButtonAllows((Component)target, method.Name))
            {
                // The button wired to it is disabled, so it would refuse the click.
                Console.WriteLine("Refused (its button is not interactable): " + command);
                return true;
            }
            Console.WriteLine("> " + command);
            try
            {
                method.Invoke(target, method.GetParameters().Select(p => p.DefaultValue).ToArray());
            }
            catch (TargetInvocationException e)
            {
                UnityEngine.Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
