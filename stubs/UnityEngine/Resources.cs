// Stand-in for UnityEngine.Resources and UnityEngine.TextAsset: data files read from a folder, and prefabs that the
// player or a test registers by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        // The folder of data files; by default "Resources" beside the running program.
        public static string Path { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

        // Takes the hierarchy out of the scene (a prefab asset: no life cycle, not found, kept across scene loads)
        // and makes Load(name) return it.
        public static void RegisterPrefab(string name, GameObject prefab)
        {
            PlayerLoop.SetAsset(prefab.transform.root.gameObject, true);
            prefabs[name] = prefab;
        }

        // A new empty prefab object, outside the scene from the start: components added to it (or to children
        // parented under it first) get no Awake while it is built.
        public static GameObject NewPrefab(string name)
        {
            PlayerLoop.creatingAsset = true;
            try { return new GameObject(name); }
            finally { PlayerLoop.creatingAsset = false; }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".txt", ".bytes", ".json" })
                {
                    string file = System.IO.Path.Combine(Path, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = System.IO.Path.GetFileName(path) };
                }
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab) && prefab)
            {
                if (systemTypeInstance.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void Reset()
        {
            prefabs.Clear();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data) { this.data = data; }

        public byte[] bytes { get { return (byte[])data.Clone(); } }
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }
}
