// Stand-in for the Unity engine: scenes. The host registers how each scene's objects are made; loading hands the name to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_ready;
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1f : (m_ready ? 0.9f : 0f); } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    namespace SceneManagement
    {
        public enum LoadSceneMode { Single, Additive }

        public struct Scene
        {
            internal string m_name;
            internal int m_index;
            // A scene registered by its path ("Assets/.../name.unity") is named by its file's name.
            public string name { get { return m_name == null ? null : System.IO.Path.GetFileNameWithoutExtension(m_name); } }
            public bool isLoaded { get { return m_name != null; } }
            public string path { get { return m_name; } }
            /// <summary>
            /// Gives every root object the engine loop holds, DontDestroyOnLoad ones included,
            /// whatever scene this is, unlike Unity, where a scene gives only its own root objects.
            /// </summary>
            public GameObject[] GetRootGameObjects() { return EngineLoop.RootObjects().ToArray(); }
        }

        public static class SceneManager
        {
            static readonly List<(string name, Action build)> s_scenes = new List<(string, Action)>();
            static Scene s_active;

            public static event Action<Scene, LoadSceneMode> sceneLoaded;
            public static event Action<Scene> sceneUnloaded;
            public static event Action<Scene, Scene> activeSceneChanged;

            /// <summary>The host's part: how the named scene's objects are made (in build order).</summary>
            public static void Register(string name, Action build)
            {
                s_scenes.RemoveAll(s => s.name == name);
                s_scenes.Add((name, build));
            }

            public static Scene GetActiveScene() { return s_active; }

            static int IndexOf(string name) { return s_scenes.FindIndex(s => s.name == name || s.name.EndsWith("/" + name + ".unity")); }

            static void DoLoad(int index, LoadSceneMode mode)
            {
                if (index < 0 || index >= s_scenes.Count) { Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings"); return; }
                Scene old = s_active;
                if (mode == LoadSceneMode.Single)
                {
                    // The scene's objects are all switched off (OnDisable) before any is destroyed (OnDestroy).
                    var unloaded = EngineLoop.RootObjects().Where(go => !go.m_dontDestroyOnLoad).ToList();
                    foreach (GameObject go in unloaded) go.SetActive(false);
                    foreach (GameObject go in unloaded) Object.DestroyNow(go);
                    if (old.isLoaded) sceneUnloaded?.Invoke(old);
                }
                var scene = new Scene { m_name = s_scenes[index].name, m_index = index };
                // An additive load also becomes the active scene here, unlike Unity, where an
                // additive load leaves the active scene as it was.
                s_active = scene;
                EngineLoop.LoadObjects(s_scenes[index].build);
                if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
                sceneLoaded?.Invoke(scene, mode);
            }

            public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
            public static void LoadScene(string name, LoadSceneMode mode) { LoadSceneAt(IndexOf(name), mode); }
            public static void LoadScene(int index) { LoadSceneAt(index, LoadSceneMode.Single); }

            static void LoadSceneAt(int index, LoadSceneMode mode)
            {
                // Outside a frame the scene loads at once, inside this call, unlike Unity, which
                // loads it on the next frame.
                if (EngineLoop.InFrame) EngineLoop.Post(() => DoLoad(index, mode));
                else DoLoad(index, mode);
            }

            public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
            public static AsyncOperation LoadSceneAsync(int index) { return LoadAsync(index, LoadSceneMode.Single); }
            public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { return LoadAsync(IndexOf(name), mode); }

            static AsyncOperation LoadAsync(int index, LoadSceneMode mode)
            {
                var op = new AsyncOperation();
                Action tryFinish = null;
                tryFinish = () =>
                {
                    op.m_ready = true;
                    if (!op.allowSceneActivation) { EngineLoop.Post(tryFinish); return; }
                    DoLoad(index, mode);
                    op.Complete();
                };
                EngineLoop.Post(tryFinish);
                return op;
            }

        }
    }
}
