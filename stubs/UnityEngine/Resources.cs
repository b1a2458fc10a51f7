// Stand-in for the Unity engine: Resources and TextAsset. Text assets come from the output's
// Resources/ folder (<path>.json, .txt, .bytes, ...); other assets, such as prefabs, are the ones the
// host registered under a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }

        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".yaml", ".html", ".htm", ".fnt" };
        static readonly List<KeyValuePair<string, Object>> registered = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<string, TextAsset> loadedText = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

        static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
        static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

        internal static void Register(string path, Object obj) { registered.Add(new KeyValuePair<string, Object>(Normalize(path), obj)); }
        internal static void Reset() { registered.Clear(); loadedText.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            foreach (KeyValuePair<string, Object> pair in registered)
                if (string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase) && systemTypeInstance.IsInstanceOfType(pair.Value) && pair.Value)
                    return pair.Value;
            // A requested type that a TextAsset cannot be, such as a texture or prefab, is only
            // ever found among the registered objects and otherwise ends here as null, whereas
            // Unity would also load such an asset from a Resources folder.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in TextExtensions)
            {
                string file = Path.Combine(Folder, path + ext);
                if (File.Exists(file)) return LoadText(file);
            }
            return null;
        }

        // Every asset at the path or in the folder it names (and below).
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                bool under = path.Length == 0 || string.Equals(pair.Key, path, StringComparison.OrdinalIgnoreCase)
                    || pair.Key.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase);
                if (under && systemTypeInstance.IsInstanceOfType(pair.Value) && pair.Value) found.Add(pair.Value);
            }
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return found.ToArray();
            List<string> files = new List<string>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir)) files.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            foreach (string ext in TextExtensions)
                if (File.Exists(dir + ext)) files.Add(dir + ext);
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
                if (Array.IndexOf(TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0) found.Add(LoadText(file));
            return found.ToArray();
        }

        static TextAsset LoadText(string file)
        {
            TextAsset asset;
            if (!loadedText.TryGetValue(file, out asset) || !asset)
                loadedText[file] = asset = new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            return asset;
        }
    }
}
