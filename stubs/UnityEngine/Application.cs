// Stand-in for the Unity engine: Application (play state, paths, quitting, screenshots) and Debug
// (log output to the console).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The host only runs the game, never an editor.
        public static bool isPlaying { get { return true; } }
        public static string dataPath { get { return Engine.DataPath; } }
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
        }

        // Sends OnApplicationQuit and tells the host to stop.
        public static void Quit() { Engine.Quit(); }

        // Nothing is drawn, so the screenshot is an empty file.
        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
        public static void CaptureScreenshot(string filename, int superSize) { File.WriteAllBytes(filename, new byte[0]); }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DebugBreak() { }

        static void Write(string prefix, object message)
        {
            Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
        }
    }
}
