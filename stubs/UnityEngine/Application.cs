// Stand-in for UnityEngine.Application and SystemInfo: an Android phone, English, paths on this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        static string Base => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.7.0";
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

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        // the frame loop ends the frame, sends OnApplicationQuit and saves PlayerPrefs
        public static void Quit() => EngineLoop.QuitRequested = true;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Android Phone";
    }
}
