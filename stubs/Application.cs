// Stand-in for the engine's Application, Screen, Cursor, Debug, Time and AsyncOperation.
// Application.platform comes from the UNITY_PLATFORM environment variable (a RuntimePlatform name,
// read on every get; default LinuxPlayer). dataPath is "Data" under the working directory.
// Scene loading is done by EngineHost (Host.cs). Screen is a fixed 960 x 640; time runs at a fixed
// 1/60 s a frame.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public class AsyncOperation
    {
        internal bool done;

        internal AsyncOperation() { }

        public bool isDone { get { return done; } }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                string s = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                if (!string.IsNullOrEmpty(s) && Enum.TryParse(s.Trim(), true, out p) && Enum.IsDefined(typeof(RuntimePlatform), p))
                    return p;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); } }

        public static int targetFrameRate { set { } }

        // Name of the last scene loaded ("" before the first); changes when a load completes.
        public static string loadedLevelName { get { return EngineHost.loadedLevel; } }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return levelName != null && EngineHost.scenes.ContainsKey(levelName);
        }

        // Loads at once (used by the start for the first scene).
        public static void LoadLevel(string name) { EngineHost.LoadNow(name); }

        // Completes during the next frame (see EngineHost.Frame).
        public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.RequestLoad(levelName); }

        public static void OpenURL(string url) { Print("open URL: " + url); }

        // Sets EngineHost.quitRequested; the start ends the program.
        public static void Quit() { EngineHost.quitRequested = true; }

        internal static void Print(string line)
        {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }
    }

    public static class Screen
    {
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        // Prints to standard output.
        public static void Log(object message)
        {
            Application.Print(message == null ? "Null" : message.ToString());
        }
    }

    public static class Time
    {
        internal const float FrameTime = 1f / 60f;

        public static float deltaTime { get { return FrameTime; } }
    }
}
