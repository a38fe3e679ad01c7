// Stand-in for UnityEngine.Screen and Resolution (Unity engine): a 1920x1080 display; a resolution that is set is kept.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; } = true;

        /// <summary>
        /// Fixed at 96; Unity reports the display's own dpi.
        /// </summary>
        public static float dpi
        {
            get { return 96f; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString()
        {
            // Unity shows the resolution's own refresh rate here instead of a fixed 60.
            return width + " x " + height + " @ 60Hz";
        }
    }
}
