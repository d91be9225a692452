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

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static string version { get; set; } = "1.0";

        public static string productName { get; set; } = "Lorbebex";

        public static string companyName { get; set; } = "Youkia";

        public static string identifier { get; set; } = "com.youkia.lorbebex";

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.ChineseSimplified; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>The folder of the game's data: the repository's root (the folder that holds Resources/).</summary>
        public static string dataPath
        {
            get { return Path.GetDirectoryName(Resources.Root); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get { return Path.Combine(Path.GetTempPath(), "Lorbebex", "persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Path.Combine(Path.GetTempPath(), "Lorbebex", "cache"); }
        }

        public static bool isQuitting { get; private set; }

        public static void Quit()
        {
            isQuitting = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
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

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Korean = 23,
        Unknown = 42,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }
}
