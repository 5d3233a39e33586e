// Stand-in for the Unity engine: AssetBundle. This stand-in's bundle file is a zip archive of text assets (one entry per asset, named by file name).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> m_assets = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        bool m_unloaded;

        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                var bundle = new AssetBundle { name = Path.GetFileName(path) };
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Name.Length > 0))
                        using (Stream s = e.Open())
                        {
                            var ms = new MemoryStream();
                            s.CopyTo(ms);
                            bundle.m_assets[e.FullName] = ms.ToArray();
                        }
                return bundle;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
        }

        static string Stem(string entry) { return Path.GetFileNameWithoutExtension(entry); }

        // Only text assets are in this stand-in's bundles; asking for another type finds nothing.
        public T LoadAsset<T>(string name) where T : Object
        {
            if (m_unloaded || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var a in m_assets)
                if (string.Equals(a.Key, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Stem(a.Key), name, StringComparison.OrdinalIgnoreCase))
                    return (T)(Object)MakeAsset(a.Key, a.Value);
            return null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            if (m_unloaded || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return new T[0];
            return m_assets.OrderBy(a => a.Key, StringComparer.Ordinal).Select(a => (T)(Object)MakeAsset(a.Key, a.Value)).ToArray();
        }

        static TextAsset MakeAsset(string entry, byte[] bytes) { return new TextAsset(bytes, Stem(entry)); }

        /// <summary>
        /// The argument is ignored and assets already handed out stay as they are, unlike Unity,
        /// where true destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_unloaded = true; m_assets.Clear(); }
    }
}
