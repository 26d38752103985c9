// Part of the Unity engine stand-in (stubs/UnityEngine): Application (levels, paths, platform, quit).
// The data folder is the environment variable UNITY_STANDIN_DATA, else the current directory.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        // The level loads at the end of the frame; see Levels.cs for Scenes.json, which stands in for the scenes.
        public static void LoadLevel(string name) { Levels.Request(name, null); }
        public static void LoadLevel(int index) { Levels.Request(index, null); }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            AsyncOperation operation = new AsyncOperation();
            Levels.Request(levelName, operation);
            return operation;
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            AsyncOperation operation = new AsyncOperation();
            Levels.Request(index, operation);
            return operation;
        }

        public static string loadedLevelName { get { return Levels.LoadedLevelName; } }
        public static int loadedLevel { get { return Levels.LoadedLevel; } }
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
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        internal static string DataFolder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA");
                return string.IsNullOrEmpty(dir) ? Directory.GetCurrentDirectory() : dir;
            }
        }

        // <data folder>/PersistentData, made when first asked for.
        public static string persistentDataPath { get { return Folder("PersistentData"); } }
        // <data folder>/TemporaryCache, made when first asked for.
        public static string temporaryCachePath { get { return Folder("TemporaryCache"); } }
        // The folder of the running assembly (its Resources folder holds the game's data).
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        static string Folder(string name)
        {
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(path);
            return path;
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
