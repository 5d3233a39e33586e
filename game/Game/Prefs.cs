/*
 * Keeps key-value tables in memory as Data objects and persists each one through FilePath,
 * WriteFile and ReadFile, which pair BinMsg encoding with optional LZF compression. Each Data
 * tracks a dirty flag that every change sets and a write of its own file clears, while the static
 * Get, Set and Save members all route to one lazily loaded global store. Reads do not throw for a
 * missing, empty or undecodable file; the store simply starts empty. Typed reads go through
 * TryConvert, which falls back to the caller's default when a stored value has the wrong shape.
 * SetNumLevel and ReadOtherPath set static state that a later Data.Save(true) or Load("gamestate")
 * consumes.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Game
{
    // The save system. Named stores ("gamestate", "notifications", "ABTestingData",
    // "match3Result"...) and the global store (device-id, gameid, sound flags, friends...) each
    // hold a Hashtable kept in a file under Application.persistentDataPath/prefs, written in the
    // binary state form (BinMsg), LZF-compressed where the caller passes the flag.
    // A store made with a null name is not backed by a file (visited and friend states).
    // Saving with otherPath writes the store to the level-saves folder under the name set by
    // SetNumLevel (the console's save/load of test levels); ReadOtherPath makes the next load of
    // "gamestate" read such a file.
    public class Prefs
    {
        /// <summary>
        /// Also the file stem of the global store, so it lives in prefs/global.dat.
        /// </summary>
        private const string GlobalName = "global";
        /// <summary>
        /// Load treats this name specially while a level-file read is pending.
        /// </summary>
        private const string GameStateName = "gamestate";

        private static Data s_global;
        /// <summary>
        /// Level name set by SetNumLevel; Data.Save(true) throws while it is null or empty.
        /// </summary>
        private static string s_numLevel;
        /// <summary>
        /// Full path chosen by ReadOtherPath; Load("gamestate") consumes it once and resets it to
        /// null.
        /// </summary>
        private static string s_otherPathFile;

        /// <summary>
        /// One store: its table plus the file name and compression flag used to write it.
        /// Enumerating yields the table's DictionaryEntry items.
        /// </summary>
        public class Data : IEnumerable
        {
            private readonly string _name;
            private readonly bool _compress;
            private Hashtable _data;

            /// <summary>
            /// Set by every change made through this class; cleared when Save writes the store's
            /// own file or when the static Save(bool, bool) writes the global one.
            /// </summary>
            public bool dirty;

            public Data(string name, bool isCompress)
            {
                _name = name;
                _compress = isCompress;
                // A missing, empty or unreadable file makes ReadFile return null, so the store
                // starts as a new empty table; an unnamed store never touches the disk.
                _data = name == null ? new Hashtable() : (ReadFile(FilePath(name), isCompress) ?? new Hashtable());
            }

            /// <summary>
            /// Wraps a table that was already read, as Load does for level files; a null table
            /// becomes empty. The store is not marked dirty here.
            /// </summary>
            internal Data(string name, bool isCompress, Hashtable data)
            {
                _name = name;
                _compress = isCompress;
                _data = data ?? new Hashtable();
            }

            public object this[string key]
            {
                // Returns the raw stored object with no conversion, or null when the key is
                // missing.
                get { return _data[key]; }
                set { Set(key, value); }
            }

            public T Get<T>(string key)
            {
                return Get(key, default(T));
            }

            /// <summary>
            /// TryConvert decides: a missing key or an unconvertible value gives defaultValue. A
            /// stored int 3 read with Get&lt;float&gt; gives 3f, while a stored "abc" read with
            /// Get&lt;int&gt; gives the default.
            /// </summary>
            public T Get<T>(string key, T defaultValue)
            {
                T result;
                return TryConvert(_data[key], out result) ? result : defaultValue;
            }

            public void Set(string key, object value)
            {
                // Hashtable assignment adds or replaces, so a duplicate key overwrites the earlier
                // value.
                _data[key] = value;
                dirty = true;
            }

            public bool HasKey(string key)
            {
                return _data.ContainsKey(key);
            }

            public void DeleteKey(string key)
            {
                // Only an actual removal marks the store dirty.
                if (_data.ContainsKey(key))
                {
                    _data.Remove(key);
                    dirty = true;
                }
            }

            public void DeleteAll()
            {
                _data.Clear();
                dirty = true;
            }

            public Hashtable GetData()
            {
                // Returns the live table, not a copy, so edits made through it bypass Set and
                // leave dirty unchanged.
                return _data;
            }

            public void SetData(Hashtable data)
            {
                // Null becomes an empty table, and the store is marked dirty even when the same
                // table is passed back.
                _data = data ?? new Hashtable();
                dirty = true;
            }

            public void Save(bool otherPath = false)
            {
                if (_name == null)
                    return;
                if (otherPath)
                {
                    if (string.IsNullOrEmpty(s_numLevel))
                        throw new InvalidOperationException("Prefs: no level name set for saving to the level folder");
                    // After SetNumLevel("12") this writes persistentDataPath/levels/12.txt with
                    // the store's compression flag, and dirty is left as it was.
                    WriteFile(Path.Combine(CreateFolder(), s_numLevel + ".txt"), _data, _compress);
                    return;
                }
                WriteFile(FilePath(_name), _data, _compress);
                dirty = false;
            }

            public IEnumerator GetEnumerator()
            {
                return _data.GetEnumerator();
            }
        }

        private static Data Global
        {
            // Read from global.dat without decompression on first access; every static Get, Set
            // and DeleteAll call shares this one instance.
            get { return s_global ?? (s_global = new Data(GlobalName, false)); }
        }

        public static Data Load(string name, bool compress = false)
        {
            // The pending path is cleared before the read, so only one game-state load uses the
            // level file, and a failed read still clears it and yields an empty store.
            if (name == GameStateName && s_otherPathFile != null)
            {
                string file = s_otherPathFile;
                s_otherPathFile = null;
                // The level file must be read with the same compress flag it was saved with;
                // otherwise ReadFile logs an error and the store starts empty.
                Data data = new Data(name, compress, ReadFile(file, compress));
                // Marked dirty because this table was not read from the store's own file.
                data.dirty = true;
                return data;
            }
            return new Data(name, compress);
        }

        public static void Save(string name, Hashtable data, bool compress = false)
        {
            // Writes a table without a Data object, so no dirty flag is involved; a null table is
            // written as an empty one.
            WriteFile(FilePath(name), data ?? new Hashtable(), compress);
        }

        public static void Remove(string name, bool compress)
        {
            string path = FilePath(name);
            // A missing file is skipped, so removing a store twice is harmless.
            if (File.Exists(path))
                File.Delete(path);
        }

        public static bool CheckGameState()
        {
            // Checks only that the file exists, not that it decodes.
            return File.Exists(FilePath(GameStateName));
        }

        public static T Get<T>(string key)
        {
            return Global.Get(key, default(T));
        }

        public static T Get<T>(string key, T defaultValue)
        {
            return Global.Get(key, defaultValue);
        }

        public static void Set(string key, object value)
        {
            Global.Set(key, value);
        }

        public static void DeleteAll()
        {
            Global.DeleteAll();
        }

        public static void Save()
        {
            Save(false, false);
        }

        // Writes the global store; unless forced, only when it changed since the last write.
        public static void Save(bool compress, bool force)
        {
            Data global = Global;
            // A missing global.dat is always written, so the first save on a fresh install creates
            // it even with no changes.
            if (!global.dirty && !force && File.Exists(FilePath(GlobalName)))
                return;
            WriteFile(FilePath(GlobalName), global.GetData(), compress);
            global.dirty = false;
        }

        // The folder of saved test levels (created when missing).
        public static string CreateFolder()
        {
            string folder = Path.Combine(Application.persistentDataPath, "levels");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void SetNumLevel(string level)
        {
            s_numLevel = level;
        }

        // read: the next "gamestate" load reads the saved level file (a name in the level folder
        // or a full path); false cancels a pending read.
        public static void ReadOtherPath(bool read, string fileName)
        {
            // A false flag or an empty name clears any pending path.
            if (!read || string.IsNullOrEmpty(fileName))
            {
                s_otherPathFile = null;
                return;
            }
            // A relative name such as "12.txt" resolves to persistentDataPath/levels/12.txt; a
            // rooted path is used as given.
            string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(CreateFolder(), fileName);
            // Checked here, so a missing file fails when it is chosen rather than at the later
            // load.
            if (!File.Exists(path))
                throw new FileNotFoundException("Prefs: saved level not found", path);
            s_otherPathFile = path;
        }

        private static string FilePath(string name)
        {
            string folder = Path.Combine(Application.persistentDataPath, "prefs");
            Directory.CreateDirectory(folder);
            // "gamestate" maps to persistentDataPath/prefs/gamestate.dat; the folder is created on
            // every call, so the first write finds it in place.
            return Path.Combine(folder, name + ".dat");
        }

        private static Hashtable ReadFile(string path, bool compress)
        {
            if (!File.Exists(path))
                return null;
            byte[] bytes = File.ReadAllBytes(path);
            // An empty file, like a missing one, reads as null without being decoded.
            if (bytes.Length == 0)
                return null;
            try
            {
                // Decompression comes first because a compressed file holds LZF output of the
                // encoded bytes.
                if (compress)
                    bytes = Lzf.LZF.Decompress(bytes);
                // A message whose top value is not a table also yields null through the as-cast.
                return InternalMessages.BinMsg.Decode(bytes) as Hashtable;
            }
            catch (Exception e)
            {
                // A damaged file is reported and read as empty rather than stopping the game.
                UnityEngine.Debug.LogError("Prefs: cannot read " + path + ": " + e.Message);
                return null;
            }
        }

        private static void WriteFile(string path, Hashtable data, bool compress)
        {
            byte[] bytes = InternalMessages.BinMsg.Encode(data);
            if (compress)
                bytes = Lzf.LZF.Compress(bytes);
            // Written beside the file and moved over it, so a crash mid-write keeps the old save.
            string temp = path + ".tmp";
            File.WriteAllBytes(temp, bytes);
            // This overload of File.Move overwrites an existing target.
            File.Move(temp, path, true);
        }

        /// <summary>
        /// Leaves result at default and returns false unless value can become T. The checks run in
        /// order: null, exact type, enum, scalar, array, then ArrayList.
        /// </summary>
        private static bool TryConvert<T>(object value, out T result)
        {
            result = default(T);
            if (value == null)
                return false;
            // Compatible types pass straight through; for example, a stored Hashtable read as
            // Hashtable.
            if (value is T typed)
            {
                result = typed;
                return true;
            }
            // Unwraps Nullable<T>, so Get<int?> converts to int and the boxed int then casts to
            // int?.
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (type.IsEnum && value is IConvertible)
                {
                    // Goes through Int64, so a stored int, long or numeric string becomes the enum
                    // value; a non-numeric string throws FormatException, which is caught below.
                    result = (T)Enum.ToObject(type, Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture));
                    return true;
                }
                if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
                {
                    if (!(value is IConvertible))
                        return false;
                    // A stored double 2.7 read as int becomes 3, and 2.5 becomes 2, since Convert
                    // rounds to the nearest even integer. A value too large for the target throws
                    // OverflowException and gives false.
                    result = (T)Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                if (type.IsArray && value is ICollection list)
                {
                    Type element = type.GetElementType();
                    Array array = Array.CreateInstance(element, list.Count);
                    int i = 0;
                    foreach (object item in list)
                    {
                        // Each item must already be of the element type: an ArrayList holding 1
                        // and "a" read as int[] fails, and the whole read falls back to the
                        // default.
                        if (item != null && !element.IsInstanceOfType(item))
                            return false;
                        array.SetValue(item, i++);
                    }
                    result = (T)(object)array;
                    return true;
                }
                if (type == typeof(ArrayList) && value is ICollection collection)
                {
                    result = (T)(object)new ArrayList(collection);
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            // Any other target type, or a caught conversion error, ends here; other exception
            // types propagate.
            return false;
        }
    }
}
