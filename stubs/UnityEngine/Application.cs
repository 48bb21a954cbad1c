// Stand-in for Unity's Application: persistentDataPath (env GAME_DATA_DIR or a fresh temp folder), language (English), reachability, OpenURL and ExternalCall (printed), Quit.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, WebGLPlayer = 17 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage { English = 10 }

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

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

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
