// Stand-in for UnityEngine.Application: platform, data folders, quitting, and scene loading by name, where a scene
// is a builder registered with RegisterScene (engine scene files are not written).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        static readonly string home = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".unitystandin");
        static string persistentPath, cachePath;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        // Set by Quit(); the player stops stepping when it sees it.
        public static bool isQuitting { get; private set; }

        // Folders: settable; by default under the user's home, created when first asked for.
        public static string persistentDataPath
        {
            get { return Folder(persistentPath ?? Path.Combine(home, "data")); }
            set { persistentPath = value; }
        }
        public static string temporaryCachePath
        {
            get { return Folder(cachePath ?? Path.Combine(home, "cache")); }
            set { cachePath = value; }
        }
        static string Folder(string path) { Directory.CreateDirectory(path); return path; }

        // ---- scenes ----
        public static string loadedLevelName { get; private set; } = "";

        // Registers the builder that creates a scene's objects when the scene is loaded by that name.
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void LoadLevel(string name) { Load(name, false); }
        public static void LoadLevelAdditive(string name) { Load(name, true); }
        public static AsyncOperation LoadLevelAsync(string name) { return LoadAsync(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return LoadAsync(name, true); }

        // Async loads happen at the start of the next frame.
        static AsyncOperation LoadAsync(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            op.work = () => Load(name, additive);
            pendingLoads.Add(op);
            return op;
        }

        static void Load(string name, bool additive)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogWarning("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (!additive) PlayerLoop.DestroySceneObjects();
            loadedLevelName = name;
            PlayerLoop.Build(build);
        }

        internal static void RunPendingLoads()
        {
            AsyncOperation[] ops = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (AsyncOperation op in ops) op.Complete();
        }

        // ---- life cycle ----
        // Sends OnApplicationQuit to every script, saves PlayerPrefs and sets isQuitting.
        public static void Quit()
        {
            if (isQuitting) return;
            isQuitting = true;
            foreach (Component c in PlayerLoop.SceneComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        internal static void Reset()
        {
            scenes.Clear();
            pendingLoads.Clear();
            loadedLevelName = "";
            isQuitting = false;
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1 }

    public enum SystemLanguage { Basque = 2, English = 10 }
}
