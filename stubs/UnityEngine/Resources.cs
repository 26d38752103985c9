// Part of the Unity engine stand-in (stubs/UnityEngine): Resources and TextAsset. Resources.Load reads
// from the Resources folder beside the running assembly (AppContext.BaseDirectory/Resources): a file
// <path>.<any extension> (letter case ignored) is a TextAsset, but a .json one asked for as a
// GameObject is a prefab that it describes (see Levels). A path with no file gives a blank prefab (an asset, not in the
// scene; see Blanks) when a GameObject, a Component or any Object is asked for, and null otherwise.
// The same path and type give the same object each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly string[] s_Extensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + "|" + path;
            Object loaded;
            if (s_Loaded.TryGetValue(key, out loaded) && loaded) return loaded;

            string file = FindFile(path);
            string assetName = Path.GetFileName(path.TrimEnd('/'));
            loaded = null;
            if (file != null && type == typeof(GameObject) && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
                    loaded = Levels.DescribedPrefab(assetName, doc.RootElement);
            }
            else if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
            {
                loaded = new TextAsset(assetName, File.ReadAllBytes(file));
            }
            else if (type == typeof(Object) || type == typeof(GameObject))
            {
                loaded = BlankPrefab(assetName, null);
            }
            else if (typeof(Component).IsAssignableFrom(type) && Blanks.CanMake(type))
            {
                GameObject prefab = BlankPrefab(assetName, type);
                loaded = prefab.GetComponent(type);
            }
            if (!(loaded is null)) s_Loaded[key] = loaded;
            return loaded;
        }

        static GameObject BlankPrefab(string name, Type component)
        {
            GameObject prefab = Blanks.NewObject(name, null, true);
            prefab.m_ActiveSelf = true;
            if (component != null) Blanks.AddBlankComponent(prefab, component);
            return prefab;
        }

        // The file for a Resources path (no extension, letter case ignored), or null.
        internal static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir = Entry(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
                if (dir == null) return null;
            }
            string name = parts[parts.Length - 1];
            if (name.Length == 0 || !Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string ext in s_Extensions)
            {
                string file = Entry(files, name + ext);
                if (file != null) return file;
            }
            foreach (string file in files)
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".meta", StringComparison.Ordinal)) return file;
            return Entry(files, name);
        }

        // The entry of that name, the exact spelling first, then any letter case.
        static string Entry(string[] entries, string name)
        {
            string loose = null;
            foreach (string entry in entries)
            {
                string entryName = Path.GetFileName(entry);
                if (entryName == name) return entry;
                if (loose == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase)) loose = entry;
            }
            return loose;
        }

        internal static void Reset() { s_Loaded.Clear(); }
    }

    // A text file from Resources.
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        string m_Text;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        // The bytes read as UTF-8 (a byte-order mark is dropped).
        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) m_Text = reader.ReadToEnd();
                }
                return m_Text;
            }
        }

        public override string ToString() { return text; }
    }
}
