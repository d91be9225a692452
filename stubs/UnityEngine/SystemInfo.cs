// Stand-in for Unity: SystemInfo, describing the host as a plain desktop device.
using System;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        /// <summary>
        /// Graphics values are fixed here, as if there were no graphics device, whereas Unity
        /// reports the actual GPU.
        /// </summary>
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "None"; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static int maxTextureSize { get { return 4096; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}
