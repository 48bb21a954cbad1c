// Stand-in for Unity's Application: persistentDataPath (env GAME_DATA_DIR or a fresh temp folder), language (env GAME_LANGUAGE), reachability, OpenURL and ExternalCall (printed), Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9,
        English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19,
        Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28,
        Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        static string s_tempData;
        static NetworkReachability s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>The folder named by env GAME_DATA_DIR, or a fresh temp folder (one per process) when unset.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    if (s_tempData == null) s_tempData = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
                    dir = s_tempData;
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static int targetFrameRate { set { } }

        /// <summary>env GAME_LANGUAGE (a SystemLanguage name), English when unset.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage lang;
                var name = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
                return !string.IsNullOrEmpty(name) && Enum.TryParse(name, true, out lang) ? lang : SystemLanguage.English;
            }
        }

        public static NetworkReachability internetReachability { get { return s_reachability; } }

        /// <summary>Not Unity API: lets a test take the network away (or give it back).</summary>
        public static void SimulateReachability(NetworkReachability reachability) { s_reachability = reachability; }

        /// <summary>Not Unity API: true once the game called Application.Quit.</summary>
        public static bool QuitRequested { get; private set; }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Console.WriteLine("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
        }

        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Player.ApplicationQuit();
            PlayerPrefs.Save();
        }

        internal static void ResetState()
        {
            QuitRequested = false;
            s_reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
