// Stand-in for Unity's Debug: Log/LogWarning/LogError/LogException print to standard output (errors are also kept in Player.Errors); DrawLine and Break do nothing, as in a player build.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(kind == null ? text : kind + ": " + text);
            if (kind == "Error" || kind == "Exception") Player.Errors.Add(text);
        }

        public static void Log(object message) { Write(null, message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void Break() { }
    }
}
