// Stand-in for UnityEngine.SystemInfo (Unity engine): the machine the player runs on, with no graphics device.
using System;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown,
        Desktop = 3
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            // The machine's network name, which Unity gives as deviceName; Unity's deviceModel
            // names the hardware model instead.
            get { return Environment.MachineName; }
        }

        public static DeviceType deviceType
        {
            get { return DeviceType.Desktop; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string processorType
        {
            // An architecture name such as X64, where Unity gives the processor's model name.
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>Not known here: 0, as Unity answers when it cannot tell.</summary>
        public static int processorFrequency
        {
            get { return 0; }
        }

        /// <summary>In megabytes.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static GraphicsDeviceType graphicsDeviceType
        {
            get { return GraphicsDeviceType.Null; }
        }

        public static string graphicsDeviceVendor
        {
            get { return string.Empty; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0 [1.0]"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static bool graphicsMultiThreaded
        {
            get { return false; }
        }

        public static int graphicsShaderLevel
        {
            get { return 50; }
        }

        public static bool supportsImageEffects
        {
            get { return true; }
        }
    }
}
