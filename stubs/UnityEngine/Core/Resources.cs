// Stand-in for the Unity engine: UnityEngine.Resources and TextAsset, read from the game's own Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string assetName) { m_bytes = bytes; name = assetName; }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>The folder that stands for the game's Resources (by default "Resources" beside the program).</summary>
        public static string RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        static string FindFile(string path)
        {
            string full = Path.Combine(RootPath, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(full);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == stem && s_textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_prefabMakers.ContainsKey(path)) return Prefab(path, systemTypeInstance);
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return BlankArt(path, systemTypeInstance);
            string file = FindFile(path);
            if (file != null) return new TextAsset(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
            // Asked for without a type, a path that holds no text is art: an image file's main asset, its texture.
            return systemTypeInstance == typeof(Object) ? BlankArt(path, typeof(Texture2D)) : null;
        }

        static readonly Dictionary<string, Func<Object>> s_prefabMakers = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_prefabs = new Dictionary<string, Object>();

        /// <summary>The host's part: how the prefab at the path is made (prefab files are engine assets and are not
        /// shipped). It is made on first load and kept while it lives.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> make) { RegisterAsset(path, make); }

        /// <summary>The host's part for any other engine asset the code loads with its settings (a settings asset, a
        /// sprite of a sheet): made on first load and kept while it lives. LoadAll of a folder gives those under it.</summary>
        public static void RegisterAsset(string path, Func<Object> make) { s_prefabMakers[path] = make; s_prefabs.Remove(path); }

        static Object Prefab(string path, Type type)
        {
            if (!s_prefabs.TryGetValue(path, out Object prefab) || !prefab) s_prefabs[path] = prefab = s_prefabMakers[path]();
            if (type.IsInstanceOfType(prefab)) return prefab;
            return prefab is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        // The game's art is not shipped: art asked for by its type loads as a blank placeholder (a 1x1
        // texture, a sprite on it, a silent clip, a plain material, a fresh settings asset). Prefabs the host has not registered stay absent (null).
        static Object BlankArt(string path, Type type)
        {
            Object art = null;
            if (type == typeof(Texture2D) || type == typeof(Texture)) art = new Texture2D(1, 1);
            else if (type == typeof(Sprite)) art = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            else if (type == typeof(AudioClip)) art = AudioClip.Create(Path.GetFileName(path), 0, 1, 44100, false);
            else if (type == typeof(Material)) art = new Material(Shader.Find("Standard"));
            else if (type == typeof(AnimationClip)) art = new AnimationClip();
            else if (type == typeof(Font)) art = new Font();
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) art = ScriptableObject.CreateInstance(type);
            if (art != null) art.name = Path.GetFileName(path);
            return art;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            r.Complete();
            return r;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type type)
        {
            var result = new List<Object>();
            foreach (string asset in s_prefabMakers.Keys.Where(k => k == path || k.StartsWith(path + "/")).OrderBy(k => k, StringComparer.Ordinal).ToList())
                if (Prefab(asset, type) is Object found) result.Add(found);
            string dir = Path.Combine(RootPath, path);
            if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return result.ToArray();
            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                if (s_textExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    result.Add(new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f)));
            return result.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
