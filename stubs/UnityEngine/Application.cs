// Stand-in for UnityEngine.Application and SystemInfo: an Android phone, English, paths on this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, English = 10, French = 14, German = 15, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Thai = 36, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public static class Application
    {
        static string Base => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        /// <summary>
        /// Always 1.7.0, where Unity gives the project's version.
        /// </summary>
        public static string version => "1.7.0";
        /// <summary>
        /// Fixed here; Unity reports the device's current connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath => Base;
        public static string streamingAssetsPath => Path.Combine(Base, "StreamingAssets");

        // PERSISTENT_DATA_PATH, else ~/.local/share/rhythmgame; made if missing, as on the phone
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "rhythmgame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        // the frame loop ends the frame, sends OnApplicationQuit and saves PlayerPrefs
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Android Phone";
    }
}
