// Stand-in for Unity: Application and Screen, as plain values of a desktop player.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The folder of the game's data: the repository's root (the folder that holds Resources/).</summary>
        public static string dataPath
        {
            get { return Path.GetDirectoryName(Resources.Root); }
        }

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Lorbebex", "persistent")).FullName; }
        }

        /// <summary>Raised when the player quits (the launcher ends its loop on it).</summary>
        public static event Action quitting;

        public static void Quit()
        {
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }
}
