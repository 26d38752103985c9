// Part of the Unity engine stand-in (stubs/UnityEngine): Application (levels, platform, quit).
// The data folder is the environment variable UNITY_STANDIN_DATA, else the current directory.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        // The level loads at the end of the frame; see Levels.cs for Scenes.json, which stands in for the scenes.
        public static void LoadLevel(string name) { Levels.Request(name); }

        public static bool isLoadingLevel { get { return Levels.IsLoading; } }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        // The player settings' bundle id: none is set here.
        public static string bundleIdentifier { get { return "local.standin"; } }

        internal static string DataFolder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                return string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : dir;
            }
        }

        // No browser here: the address is logged.
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        // Sends OnApplicationQuit to the live scripts and sets PlayerLoop.QuitRequested for the host.
        public static void Quit()
        {
            if (PlayerLoop.QuitRequested) return;
            PlayerLoop.QuitRequested = true;
            Lifecycle.SendQuit();
        }
    }
}
