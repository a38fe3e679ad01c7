// The start (Unity player): loads scene 0 and runs frames, 60 a second, until Application.Quit or --frames N.
// A typed line "Type.Method" calls that public method on the active component of that type, as a button wired to it would;
// "press Action" (an InputActions name, e.g. "press Submit") presses that action's key for a frame, "press Key" (any other
// name, e.g. "press F12") that key of the keyboard; "mouse X Y" moves the mouse to that point of the screen (pixels from the
// bottom left); "click" clicks the mouse where it rests.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using StandIn;
using UnityEngine;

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

            ConcurrentQueue<string> input = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    input.Enqueue(line.Trim());
                }
            });
            reader.IsBackground = true;
            reader.Start();

            SceneTable.Install();
            Engine.LoadScene(0);
            Stopwatch clock = Stopwatch.StartNew();
            Engine.Run(frames, () =>
            {
                string command;
                if (input.TryDequeue(out command) && command.Length > 0)
                {
                    Call(command);
                }
                int wait = (int)(Time.frameCount * Engine.FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0)
                {
                    Thread.Sleep(wait);
                }
            });
            return 0;
        }

        /// <summary>Calls Type.Method on the active component of that type; "press Action" presses that input action's key ("press Key" a key), "mouse X Y" moves the mouse, "click" clicks it.</summary>
        public static void Call(string command)
        {
            if (command == "click")
            {
                Console.WriteLine("> click");
                Engine.Click(0);
                return;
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
                return;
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
                return;
            }
            int dot = command.LastIndexOf('.');
            if (dot <= 0)
            {
                Console.WriteLine("Type.Method expected: " + command);
                return;
            }
            Type type;
            try
            {
                type = AssetReader.FindType(command.Substring(0, dot));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return;
            }
            UnityEngine.Object target = UnityEngine.Object.FindObjectOfType(type);
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == command.Substring(dot + 1) && m.GetParameters().All(p => p.IsOptional));
            if (target == null || method == null)
            {
                Console.WriteLine("No active " + command);
                return;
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
        }
    }
}
