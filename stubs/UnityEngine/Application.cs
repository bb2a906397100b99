// Stand-in for UnityEngine's Application, Screen, Resolution, Cursor, Display and QualitySettings (Unity can't be had
// here): they keep the values the game sets; persistentDataPath is $DELUSION_DATA or "DelusionData" in the temp
// folder (the host may set it); Quit and OpenURL only log (Quit also sets StandInHost.QuitRequested).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;
        /// <summary>The host may set it (StandInHost.PersistentDataPath); the folder is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                var p = dataPath ?? Environment.GetEnvironmentVariable("DELUSION_DATA");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "DelusionData");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        internal static void SetDataPath(string path) { dataPath = path; PlayerPrefs.Reset(); }
        public static int targetFrameRate { get; set; } = -1;
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() { StandInHost.QuitRequested = true; Debug.Log("Application.Quit"); }
        internal static void Reset() { targetFrameRate = -1; Screen.Reset(); Cursor.Reset(); QualitySettings.vSyncCount = 1; RenderSettings.Reset(); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 },
        };
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
        internal static void Reset() => SetResolution(1920, 1080, true);
        static Screen() => Reset();
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        internal static void Reset() { lockState = CursorLockMode.None; visible = true; }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
