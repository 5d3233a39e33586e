// The prefabs the start uses, made in code as the scenes are (Scenes.cs): each prefab's objects with their scripts
// and the references inside it. Their art (sprites, animation clips, fonts) is engine assets and is not made: a clip
// is a blank one of a second, the rest stays empty. A prefab is kept, as Unity keeps assets, under an inactive root.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static MatchGameHost.Scenes;

namespace MatchGameHost
{
    public static class Prefabs
    {
        static GameObject s_root;

        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/Transitions", () => Template("Transitions", Transitions));
            Resources.RegisterPrefab("Prefabs/Environment", () => Template("Environment", p => Part(p, "", "Map.TownEnvironment")));
            Resources.RegisterPrefab("TutorialPrefab", () => Of("Tutorial", "Tutorial"));
            Window("PuzzleWindow", "PuzzleContentController");
            Window("DecorShopWindow", "Game.Windows.UnityGui.DecorationsWindow", ("ItemPrefab", "Game.Windows.UnityGui.DecorationItem"));
        }

        /// <summary>A prefab: an object outside every scene, made by the build.</summary>
        public static GameObject Template(string name, Action<GameObject> build)
        {
            if (!s_root)
            {
                s_root = new GameObject("[Prefabs]");
                s_root.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(s_root);
            }
            var prefab = new GameObject(name);
            prefab.transform.SetParent(s_root.transform, false);
            build(prefab);
            return prefab;
        }

        /// <summary>A prefab of a UI object with the scripts and the parts they refer to.</summary>
        public static GameObject Of(string name, params string[] scripts)
        {
            return Template(name, prefab =>
            {
                Part(prefab, "", "UnityEngine.RectTransform");
                Part(prefab, "", scripts);
                Parts(prefab, 2, false);
            });
        }

        // The clouds and the case that cover the screen while the game synchronises or switches to a level.
        static void Transitions(GameObject prefab)
        {
            Part(prefab, "", "Game.CloudsTransition", "Game.CaseTransition");
            GameObject clouds = Part(prefab, "Clouds", "UnityEngine.Animator");
            GameObject box = Part(prefab, "Case", "CaseTransitionAnimationEvents");
            Ref(prefab, "Game.CloudsTransition", "m_transitionGameObject", clouds);
            Ref(prefab, "Game.CloudsTransition", "m_transitionAnimator", clouds);
            Ref(prefab, "Game.CaseTransition", "m_transitionGameObject", clouds);
            Ref(prefab, "Game.CaseTransition", "m_cloudsAnimator", clouds);
            Ref(prefab, "Game.CaseTransition", "m_caseAnimator", box);
            Clips(prefab);
        }

        // The fog over the locations not yet open: a part for each location.
        public static void Darkness(GameObject prefab)
        {
            Map.Darkness darkness = prefab.AddComponent<Map.Darkness>();
            var parts = new System.Collections.Generic.List<Map.DarknessPart>();
            foreach (Quests.GameLocationsManager.LocationNumber location in Enum.GetValues(typeof(Quests.GameLocationsManager.LocationNumber)))
                if (location > 0)
                {
                    Map.DarknessPart part = Part(prefab, location.ToString()).AddComponent<Map.DarknessPart>();
                    part.m_PartId = (int)location;
                    parts.Add(part);
                }
            darkness.m_DynamicDarknessParts = parts.ToArray();
            Parts(prefab, 3, false);
        }

        // The town's objects (buildings, decorations): one for each the map-objects config describes, with a level for
        // each level it has a cost for; the buildings quests start from can show their quest.
        public static Map.MapObject[] MapObjects()
        {
            var quests = new Quests.GameQuestsConfig();
            quests.LoadInGame();
            var questBuildings = quests.Puzzles.SelectMany(p => p.Quests).Select(q => q.InitBuilding).ToList();
            var objects = new System.Collections.Generic.List<Map.MapObject>();
            foreach (var descr in Map.GameMapObjectsConfig.Instance.Descrs)
                objects.Add(Template(descr.Key, prefab =>
                {
                    Map.MapObject mapObject = prefab.AddComponent<Map.MapObject>();
                    mapObject.identifier = descr.Key;
                    mapObject.levels = new Map.MapObjectLevel[descr.Value.Cost.Count - 1];
                    for (int level = 1; level < descr.Value.Cost.Count; level++)
                    {
                        mapObject.levels[level - 1] = Part(prefab, "level" + level).AddComponent<Map.MapObjectLevel>();
                        mapObject.levels[level - 1].level = level;
                    }
                    if (questBuildings.Contains(descr.Key)) prefab.AddComponent<Map.MapObjectQuest>();
                    Parts(prefab, 3, false);
                }).GetComponent<Map.MapObject>());
            return objects.ToArray();
        }

        // The town's HUD on the canvas: its buttons, panels and labels.
        public static void Hud(GameObject prefab)
        {
            Part(prefab, "", "UnityEngine.RectTransform", "Game.Windows.UnityGui.UguiHud");
            Parts(prefab, 3, false);
            Listed(prefab, "Game.Windows.UnityGui.BottomPanelController", "m_UpgradeButtons", "m_ChangeSkinButtons");
        }

        /// <summary>Each named list of the script (found on the object or below it) holds one part: the template
        /// button the code copies.</summary>
        static void Listed(GameObject owner, string script, params string[] fields)
        {
            Component c = owner.GetComponentInChildren(FindType(script), true);
            foreach (string field in fields)
            {
                FieldInfo f = c.GetType().GetField(field, Fields);
                Type item = f.FieldType.GetGenericArguments()[0];
                GameObject go = Part(c.gameObject, field, "UnityEngine.RectTransform", item.FullName);
                Carry(go, field, item);
                var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                list.Add(go.GetComponent(item));
                f.SetValue(c, list);
                Parts(go, 1, false);
            }
        }

        // A window under Resources/Windows/UUI: the animation controller on the root, which hides the window (its child,
        // with the window's script) until it is shown; the parts the script refers to, those named with their scripts.
        static void Window(string name, string script, params (string field, string script)[] named)
        {
            Resources.RegisterPrefab("Windows/UUI/" + name, () => Template(name, prefab =>
            {
                Part(prefab, "", "UnityEngine.RectTransform", "UnityEngine.Animator", "UnityEngine.CanvasGroup", "WindowAnimationController");
                GameObject window = Part(prefab, "Window", "UnityEngine.RectTransform", script);
                Ref(prefab, "WindowAnimationController", "window", window);
                Parts(window, 2, false, named);
            }));
        }

        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Scripts a part carries beside the one its field names, as the code finds them with GetComponent.
        static readonly (string part, string script)[] s_with =
        {
            ("Game.Windows.UnityGui.UnityUIAnimatedButton", "Game.Windows.UnityGui.HudScalableButtonAnimator"),
            ("Game.Windows.UnityGui.UnityUISimpleButton", "UnityEngine.UI.Image"),
            ("Game.Windows.UnityGui.UnityUISimpleButton", "UnityEngine.UI.Button"),
            ("m_QuestsButton", "Game.Windows.UnityGui.QuestButtonUGUI"),
            ("uGui.HUD.TopPanelController", "UnityEngine.CanvasGroup"),
            ("uGui.HUD.TopPanelController", "Panel/UnityEngine.RectTransform"),
            ("_createdButtonRoot", "UnityEngine.CanvasGroup"),
        };

        /// <summary>Every empty reference of the object's scripts to a script the object carries points at it; every
        /// other one to a part (an object, a transform, a UI element or a script, but a window's, which is never a part)
        /// gets a bare child object, named by the field, carrying it; those parts' own references get theirs down to the
        /// given depth. A prefab the script copies (a field named so, or every one when prefabs is set) is a prefab of
        /// its own. A part also carries the scripts Carry gives it.</summary>
        public static void Parts(GameObject owner, int depth, bool prefabs, params (string part, string script)[] with)
        {
            if (depth == 0) return;
            foreach (MonoBehaviour script in owner.GetComponents<MonoBehaviour>())
                for (Type t = script.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        Type ft = f.FieldType;
                        bool part = ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(WindowAnimationController));
                        if (!part || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                            || (UnityEngine.Object)f.GetValue(script) != null) continue;
                        if (typeof(MonoBehaviour).IsAssignableFrom(ft) && owner.GetComponent(ft) != null) { f.SetValue(script, owner.GetComponent(ft)); continue; }
                        GameObject go = prefabs || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                            ? Template(f.Name, p => Part(p, "", "UnityEngine.RectTransform")) : Part(owner, f.Name, "UnityEngine.RectTransform");
                        if (ft != typeof(GameObject) && go.GetComponent(ft) == null) go.AddComponent(ft);
                        Carry(go, f.Name, ft, with);
                        f.SetValue(script, ft == typeof(GameObject) ? go : (object)go.GetComponent(ft));
                        Parts(go, depth - 1, false, with);
                    }
            Clips(owner);
        }

        /// <summary>The scripts a part for the field (of the type) carries as well: those named with its field or its type
        /// in with or s_with ("Child/Script": its child carries it).</summary>
        static void Carry(GameObject part, string field, Type type, params (string part, string script)[] with)
        {
            foreach (var w in with.Concat(s_with))
                if (w.part == field || (FindType(w.part)?.IsAssignableFrom(type) ?? false))
                {
                    int slash = w.script.LastIndexOf('/');
                    Part(part, slash < 0 ? "" : w.script.Substring(0, slash), w.script.Substring(slash + 1));
                }
        }

        /// <summary>Gives every animation clip field of the object's scripts a blank clip of a second.</summary>
        static void Clips(GameObject owner)
        {
            foreach (MonoBehaviour script in owner.GetComponents<MonoBehaviour>())
                for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Fields))
                        if (f.FieldType == typeof(AnimationClip) && f.GetValue(script) == null)
                            f.SetValue(script, new AnimationClip { name = f.Name, length = 1f });
        }
    }
}
