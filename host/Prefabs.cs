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
            Resources.RegisterPrefab("TutorialPrefab", () => Template("Tutorial", TutorialHud));
            // The dark cover of the flashback tutorial's town destruction.
            Resources.RegisterPrefab("Prefabs/DarkCaseTransition", () => Of("DarkCaseTransition"));
            // The stars effect over a quest's reward building as it is built.
            Resources.RegisterPrefab("build_upgrade_effect", () => Of("build_upgrade_effect", "UnityEngine.Animator"));
            Window("PuzzleWindow", "PuzzleContentController PuzzleWindowUGUI", ("_puzzle", "PuzzleSetting"), ("_puzzleEmpty", "PuzzleEmptySettings"));
            Window("QuestWindow", "Quests.QuestWindowUGUI", ("_levelPrefab", "Quests.QuestLevelItem"));
            Window("DecorShopWindow", "Game.Windows.UnityGui.DecorationsWindow", ("ItemPrefab", "Game.Windows.UnityGui.DecorationItem"));
            // The match-3's windows; the task and reward windows' scripts sit beside their animation controller.
            Window("Match3/M3GameTaskWindow", "Game.Windows.UnityGui.Match3GameTaskWindow", true, StartBonuses, ("m_rootHints", "Hint/UnityEngine.RectTransform"));
            Window("Match3/RenvevoM3GameCompleteWindow", "Game.Windows.UnityGui.Currency.GameCompleteUnityUI");
            Window("Match3/RenvevoM3RewardGameWindow", "uGui.M3.M3RewardGameWindow", true, RewardWindow, ("_panelHud", "Panel/UnityEngine.RectTransform"));
            Window("Match3/RenvevoM3GameLostWindow", "Game.Windows.UnityGui.Match3GameLostWindow");
            Window("LostLiveWindow", "Game.Windows.UnityGui.LostLiveWindow", true, null);
            Resources.RegisterPrefab("Windows/UUI/IAPSideInfo", () => Of("IAPSideInfo", "IAPSideInfoUnityUI"));
            // The leave window's two states: before the first move and after it.
            Window("ExitWindow", "Game.Windows.UnityGui.ExitWindow", false, w => Listed(w, "Game.Windows.UnityGui.ExitWindow", "m_states", 2));
            Window("Match3/M3LeaveWarningWindow", "Game.Windows.UnityGui.Match3LeaveWarningWindow");
            Window("Match3/HelpTitle", null);
            Window("Match3/Tutorial/TutorialDialogBoxWindow", "TutorialDialogBox", true, null);
            Resources.RegisterPrefab("Windows/UUI/WinCounterEvent", () => Of("WinCounterEvent", "WinCounterEventUnityUI"));
            // The settings window: its buttons, the sound switches (each a toggle and a slider that answers a tap) and the
            // language popup; the alerts the HUD shows.
            Window("RenvevoSettingsWindow", "SettingsButtonsWindow Game.Windows.UnityGui.SettingsGUI", false, SettingsWindow,
                ("m_musicSlider", "UnityEngine.EventSystems.EventTrigger"), ("m_sfxSlider", "UnityEngine.EventSystems.EventTrigger"),
                ("m_VibrationSlider", "UnityEngine.EventSystems.EventTrigger"));
            Resources.RegisterPrefab("Prefabs/AlertPrefab", () => Of("AlertPrefab", "Game.Windows.UnityGui.AlertMessage"));
            // The icon each kind of level target shows in the target windows.
            foreach (string target in new[] { "Color", "Stone", "Weight", "Gift", "PearlBank", "Flower", "Box", "Bear", "Diamond",
                "Crystalball", "Sand", "Lightstar", "Carpet", "Balloon" })
                Resources.RegisterPrefab("TargetPref/Target" + target, () => Of("Target" + target, "MatchGame.TargetEffect"));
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

        // The tutorials' overlay; a tap on its screen goes on to the tutorial's next step.
        static void TutorialHud(GameObject prefab)
        {
            Part(prefab, "", "UnityEngine.RectTransform", "Tutorial");
            Parts(prefab, 2, false);
            var tutorial = prefab.GetComponent<Tutorial>();
            // The "press to continue" hint sits on a panel of its own, which the tutorial shows and hides.
            tutorial.pressToContinue.transform.SetParent(Part(prefab, "PressToContinue", "UnityEngine.RectTransform").transform, false);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Part(tutorial.tutorialHud, "", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>().onClick, tutorial.Tap);
        }

        // The settings window's language popup holds a choice for each language the code names (the flag sprites: the
        // first for Chinese and Russian, the second for English).
        static void SettingsWindow(GameObject prefab)
        {
            var window = prefab.GetComponentInChildren<SettingsButtonsWindow>(true);
            GameObject popup = (GameObject)typeof(SettingsButtonsWindow).GetField("m_switchLanguagePopup", Fields).GetValue(window);
            foreach (string language in new[] { "zh-CHS", "ru-RU", "en" })
            {
                GameObject choice = Part(popup, language, "UnityEngine.RectTransform", "SettingsLanguage");
                typeof(SettingsLanguage).GetField("m_languageRegion", Fields).SetValue(choice.GetComponent<SettingsLanguage>(), language);
                typeof(SettingsLanguage).GetField("m_switchLanguagePopup", Fields).SetValue(choice.GetComponent<SettingsLanguage>(), popup);
                Parts(choice, 2, false);
            }
            typeof(SettingsButtonsWindow).GetField("m_AvailableSpritesForSwitchLanguageButton", Fields).SetValue(window, new[] { Blank("flag0"), Blank("flag1") });
            // Each sound switch's toggle stands alone, in no group.
            foreach (var toggle in prefab.GetComponentsInChildren<UnityEngine.UI.Toggle>(true)) toggle.group = null;
        }

        // The task window's start bonuses: one for each kind, in the kinds' order.
        static void StartBonuses(GameObject window)
        {
            Listed(window, "Game.Windows.UnityGui.Match3GameTaskWindow", "m_IntroductoryBonuses", 3, (bonus, i) =>
                bonus.GetType().GetField("m_BonusType", Fields).SetValue(bonus, (MatchGame.IntroductoryBonusesController.Match3StartingBonusType)i));
        }

        // The reward window: the counters and flying prizes of magic dust, stars, premium coins and lives (in the order the
        // script reads them), each prize flying from one of two places to its target; its buttons back to the town and on
        // to the next level.
        static void RewardWindow(GameObject prefab)
        {
            var window = prefab.GetComponent<uGui.M3.M3RewardGameWindow>();
            Items(prefab, window, "_flyRewardsParams", 4, (reward, i) => reward.GetType().GetField("_type").SetValue(reward,
                i == 0 ? uGui.M3.RewardWindowType.MagicDust : uGui.M3.RewardWindowType.Star), ("StartPosition", "UnityEngine.RectTransform"), ("StartPosition", "UnityEngine.RectTransform"));
            // The counters sit on the window's panel of the player's resources, apart from the prizes' targets.
            foreach (var reward in (Array)typeof(uGui.M3.M3RewardGameWindow).GetField("_flyRewardsParams", Fields).GetValue(window))
                ((CustomCounter)reward.GetType().GetField("CustomCounter").GetValue(reward)).transform.SetParent(prefab.transform.Find("_panelHud"), false);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Part(prefab, "ReturnToTown", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>().onClick, window.ReturnToTownClick);
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Part(prefab, "NextLevel", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>().onClick, window.RunNextLevelClick);
        }

        /// <summary>The named array of settings of the script holds count items, each with the parts it refers to (under
        /// a part of its own), the i-th set up by init.</summary>
        static void Items(GameObject owner, Component script, string field, int count, Action<object, int> init, params (string part, string script)[] with)
        {
            FieldInfo f = script.GetType().GetField(field, Fields);
            Type type = f.FieldType.GetElementType();
            Array items = Array.CreateInstance(type, count);
            for (int i = 0; i < count; i++)
            {
                object item = Activator.CreateInstance(type);
                Fill(item, type, Part(owner, field + i, "UnityEngine.RectTransform"), 2, false, with);
                init(item, i);
                items.SetValue(item, i);
            }
            f.SetValue(script, items);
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
            Listed(prefab, "Game.Windows.UnityGui.BottomPanelController", "m_UpgradeButtons");
            Listed(prefab, "Game.Windows.UnityGui.BottomPanelController", "m_ChangeSkinButtons");
            // The quest stars' panel: its counter, the stars button and the point the stars of a quest's popup fly from.
            GameObject stars = Part(prefab, "QuestStars", "UnityEngine.RectTransform", "Map.QuestStarsCounter");
            prefab.GetComponent<Game.Windows.UnityGui.UguiHud>().m_QuestStarsButton.transform.SetParent(stars.transform, false);
            Part(stars, "StarPoint", "UnityEngine.RectTransform");
            Parts(stars, 2, false);
        }

        /// <summary>The named list of the script (found on the object or below it) holds count parts (the template button
        /// the code copies, or the items it reads), the i-th set up by init.</summary>
        static void Listed(GameObject owner, string script, string field, int count = 1, Action<Component, int> init = null)
        {
            Component c = owner.GetComponentInChildren(FindType(script), true);
            FieldInfo f = c.GetType().GetField(field, Fields);
            Type item = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
            var list = f.FieldType.IsArray ? Array.CreateInstance(item, count) : (System.Collections.IList)Activator.CreateInstance(f.FieldType);
            for (int i = 0; i < count; i++)
            {
                GameObject go = Part(c.gameObject, count == 1 ? field : field + i, "UnityEngine.RectTransform", item == typeof(GameObject) ? "UnityEngine.Transform" : item.FullName);
                Carry(go, field, item);
                object part = item == typeof(GameObject) ? go : (object)go.GetComponent(item);
                init?.Invoke(go.GetComponent(item), i);
                if (f.FieldType.IsArray) list[i] = part; else list.Add(part);
                Parts(go, 1, false);
            }
            f.SetValue(c, list);
        }

        // A window under Resources/Windows/UUI: the animation controller on the root, which hides the window (its child,
        // with the window's scripts, named in script apart by spaces) until it is shown; the parts the scripts refer to,
        // those named with their scripts.
        static void Window(string path, string script, params (string field, string script)[] named) { Window(path, script, false, null, named); }

        // A window whose script is on its root (onRoot) has its parts there too; build adds what the script's lists hold.
        static void Window(string path, string script, bool onRoot, Action<GameObject> build, params (string field, string script)[] named)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.RegisterPrefab("Windows/UUI/" + path, () => Template(name, prefab =>
            {
                Part(prefab, "", "UnityEngine.RectTransform", "UnityEngine.Animator", "UnityEngine.CanvasGroup", "WindowAnimationController");
                GameObject window = Part(prefab, "Window", "UnityEngine.RectTransform");
                if (script != null) Part(onRoot ? prefab : window, "", script.Split(' '));
                Ref(prefab, "WindowAnimationController", "window", window);
                Parts(onRoot ? prefab : window, 2, false, named);
                build?.Invoke(prefab);
            }));
        }

        // ---- the match-3: the scene's controllers and the factory's prefabs ----

        // The view each of the factory's prefabs carries, as its creator finds it (GameObjectsFactory.Create*), and the
        // scripts a view carries beside it.
        static readonly (string part, string script)[] s_match3 =
        {
            ("m_cellViewPrefab", "MatchGame.CellView"), ("m_generatorPrefab", "MatchGame.GeneratorView"), ("m_framePrefab", "UnityEngine.UI.Image"),
            ("m_blueColorPrefab", "MatchGame.GameElementColorView"), ("m_redColorPrefab", "MatchGame.GameElementColorView"),
            ("m_greenColorPrefab", "MatchGame.GameElementColorView"), ("m_yellowColorPrefab", "MatchGame.GameElementColorView"),
            ("m_BlackColorPrefab", "MatchGame.GameElementColorView"), ("m_WhiteColorPrefab", "MatchGame.GameElementColorView"),
            ("SmallLightningHorizontalSuperPrefab", "MatchGame.SmallLightningHView"), ("m_SmallLightningVerticalSuperPrefab", "MatchGame.SmallLightningVView"),
            ("m_FireSparkSuperPrefab", "MatchGame.FireSparkView"), ("m_FireRingSuperPrefab", "MatchGame.FireRingView"),
            ("m_FireSphereSuperPrefab", "MatchGame.SphereOfFireView"), ("m_BigLightningHorizontalSuperPrefab", "MatchGame.BigLightningHView"),
            ("m_BigLightningVerticalSuperPrefab", "MatchGame.BigLightningVView"), ("m_TwoStarBonusSuperPrefab", "MatchGame.TwoStarLightningView"),
            ("m_StonePrefab", "MatchGame.GameElementStoneView"), ("m_BalloonPrefab", "MatchGame.GameElementBallonView"),
            ("m_WeightPrefab", "MatchGame.GameElementWeightView"), ("m_BearPrefab", "MatchGame.GameElementBearView"),
            ("m_LampPrefab", "MatchGame.GameElementLampView"), ("m_StarPrefab", "MatchGame.BonusStarElementView"),
            ("m_LightStarPrefab", "MatchGame.LightStarView"), ("m_GranitePrefab", "MatchGame.GameElementGraniteView"),
            ("m_DiamondPrefab", "MatchGame.GameElementDiamondView"), ("m_SandPrefab", "MatchGame.GameElementSandView"),
            ("m_CrystallBallPrefab", "MatchGame.GameElementCrystalBallView"), ("m_PearlBankPrefab", "MatchGame.GameElementPearlBankView"),
            ("m_BeePrefab", "GameElementBeeView"), ("m_multiLevelStonePrefab", "GameElementMultilevelStoneView"),
            ("m_FlowerPrefab", "MatchGame.GameElementFlowerView"), ("m_GiftPrefab", "MatchGame.GameElementGiftView"),
            ("m_SandBankPrefab", "MatchGame.GameElementSandBankView"), ("m_TopCatcherPrefab", "MatchGame.CatcherView"),
            ("m_BottomCatcherPrefab", "MatchGame.CatcherView"), ("m_CarpetPrefab", "MatchGame.CarpetView"),
            ("m_BoxPrefab", "MatchGame.GameElementBoxView"), ("m_IcePrefab", "MatchGame.GameElementIceView"),
            ("m_SecretsBoxPrefab", "MatchGame.GameElementSecretsBoxView"), ("m_FencePrefab", "FenceView"),
            ("m_ChainPrefab", "MatchGame.ChainView"), ("m_EntryPortalPrefab", "MatchGame.PortalView"), ("m_ExitPortalPrefab", "MatchGame.PortalView"),
            ("m_blueChipMovesPrefab", "GameElementChipMovesView"), ("m_redChipMovesPrefab", "GameElementChipMovesView"),
            ("m_greenChipMovesPrefab", "GameElementChipMovesView"), ("m_yellowChipMovesPrefab", "GameElementChipMovesView"),
            ("m_BlackChipMovesPrefab", "GameElementChipMovesView"), ("m_WhiteChipMovesPrefab", "GameElementChipMovesView"),
            ("m_gunPrefab", "GameElementGunView"), ("m_crowd", "MatchGame.GameElementCrowdView"),
            ("MatchGame.GameElementBaseView", "MatchGame.ElementMove"), ("MatchGame.CellView", "UnityEngine.UI.Image"),
            // the target controller's displays of one target, and of each of two
            ("m_OneTargetFormatters", "MatchGame.TargetUIFormatter"), ("m_TwoTargetsFirstFormatters", "MatchGame.TargetUIFormatter"),
            ("m_TwoTargetsSecondFormatters", "MatchGame.TargetUIFormatter"),
        };

        static readonly string[] s_colours = { "blue", "red", "green", "yellow", "Black", "White" };

        /// <summary>The match-3's controllers (on the object tagged GameController) with the parts they refer to; the
        /// factory's prefabs with their views, each colour's view naming its sprites in the elements' sheet
        /// (Elements/Elements: a blank sprite per colour and level); the effects the effects manager loads.</summary>
        public static void Match3(GameObject controller)
        {
            Parts(controller, 3, false, s_match3);
            var factory = controller.GetComponent<MatchGame.GameObjectsFactory>();
            foreach (string colour in s_colours)
            {
                var view = ((GameObject)typeof(MatchGame.GameObjectsFactory).GetField("m_" + colour + "ColorPrefab").GetValue(factory)).GetComponent<MatchGame.GameElementColorView>();
                typeof(MatchGame.GameElementColorView).GetField("spriteName", Fields).SetValue(view, colour.ToLowerInvariant());
                foreach (MatchGame.GameElementColor.Level level in Enum.GetValues(typeof(MatchGame.GameElementColor.Level)))
                {
                    string name = colour.ToLowerInvariant() + "_" + (int)level;
                    Resources.RegisterAsset("Elements/Elements/" + name, () => Blank(name));
                }
            }
            // The effects, by their type's name and by the names the code asks for (each begins with its type's name), in the
            // sets for strong and weak devices.
            var effects = typeof(BaseEffect).Assembly.GetTypes().Where(t => typeof(BaseEffect).IsAssignableFrom(t) && !t.IsAbstract).Select(t => t.Name)
                .Concat(new[] { "MoveLocalEffect-WaveDeform", "MoveLocalEffect-AfterFall", "MoveLocalEffect-WaveDestroy", "RotateEffect-Star",
                    "DestroyObjectEffect-Wave", "ReceiveEffect-Star", "FlyBonusEffect-Star", "DustFlyEffect-StarRays", "DustFlyEffect-StarDust",
                    "BonusPanelExplosion-Star", "ArrowEffect-Down", "StarEffect-LampSmallStar", "ExplosionEffect-Vertical", "ExplosionEffect-Small",
                    "ExplosionEffect-Medium", "ExplosionEffect-Horizontal", "ExplosionEffect-ExtraBig", "ExplosionEffect-Big" })
                .Concat(new[] { "Element Receive", "Spawn", "DestroyChip", "StarTargetReceive", "StarSlider", "StarImageReceive", "Receive",
                    "HideChip", "DisplacementSmall", "CreateSuperChip", "BonusAfterMerge" }.Select(n => "ImageEffect-" + n))
                .Concat(new[] { "Element", "Fall", "StarParticles", "Ray", "Pearl", "Particles", "Flower", "ChipMoves", "Bonus", "Bear" }.Select(n => "FlyEffect-" + n));
            foreach (string effect in effects)
                foreach (string set in new[] { "hi/", "lo/" })
                    Resources.RegisterAsset("Effects/" + set + effect, () => Asset(FindType(effect.Split('-')[0]), effect));
        }

        static Sprite Blank(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        // A settings asset (an effect): the objects it refers to are prefabs of their own, an asset it refers to a fresh
        // one. An image effect shows one layer, for the time its settings give.
        static ScriptableObject Asset(Type type, string name = null)
        {
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = name ?? type.Name;
            for (Type t = type; t != typeof(ScriptableObject); t = t.BaseType) Fill(asset, t, null, 2, true, s_match3);
            if (asset is ShowImageEffect show) show.m_imageSettings = new[] { Settings<ImageSettings>(s => { s.m_overrideDuration = true; s.m_Duration = 0.3f; }) };
            // An explosion's wave passes over the whole field (nine rows of twelve), whatever the piece destroys.
            if (asset is ExplosionEffect explosion) explosion.m_destroyWaveSettings.m_radialToolSettings.m_endRadius = explosion.m_destroyWaveSettings.m_waveFilter.m_DestroyR = 15;
            return asset;
        }

        /// <summary>A set of settings as the serializer makes it, with its references filled.</summary>
        static T Settings<T>(Action<T> set) where T : new()
        {
            var settings = new T();
            Fill(settings, typeof(T), null, 2, true, s_match3);
            set(settings);
            return settings;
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
            ("Map.EnergyTimerCounter", "UnityEngine.Animator"),
            ("PopupVisible", "UnityEngine.SpriteRenderer"),
            ("Map.Minions.PopupQuestTouch", "PrizeTarget"),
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
                    Fill(script, t, owner, depth, prefabs, with);
            Clips(owner);
        }

        // The references of the holder (a script, or a set of settings it holds: a serializable class's or struct's fields,
        // the parts under the owner).
        static void Fill(object holder, Type t, GameObject owner, int depth, bool prefabs, (string part, string script)[] with)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                Type ft = f.FieldType;
                if (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                object value = f.GetValue(holder);
                if (value == null && (ft == typeof(string) || ft.IsArray))   // as the serializer leaves them
                    f.SetValue(holder, value = ft == typeof(string) ? "" : Array.CreateInstance(ft.GetElementType(), 0));
                if ((ft.IsClass || (ft.IsValueType && !ft.IsEnum)) && ft.IsSerializable && !ft.IsArray && !ft.IsGenericType && ft != typeof(string) && ft.Assembly == typeof(BaseEffect).Assembly)
                {
                    object settings = value ?? Activator.CreateInstance(ft);
                    Fill(settings, ft, owner, depth, prefabs, with);
                    f.SetValue(holder, settings);
                }
                else if (ft.IsArray && ((Array)value).Length == 0 && IsPart(ft.GetElementType()) && with.Any(w => w.part == f.Name))
                {
                    // A list of parts named in with holds one for each time it is named.
                    Array parts = Array.CreateInstance(ft.GetElementType(), with.Count(w => w.part == f.Name));
                    for (int i = 0; i < parts.Length; i++) parts.SetValue(MakePart(f.Name + (i > 0 ? i.ToString() : ""), ft.GetElementType(), owner, depth, prefabs, with), i);
                    f.SetValue(holder, parts);
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && (UnityEngine.Object)value == null)
                {
                    if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract) f.SetValue(holder, Asset(ft));
                    else if (typeof(MonoBehaviour).IsAssignableFrom(ft) && owner != null && owner.GetComponent(ft) != null) f.SetValue(holder, owner.GetComponent(ft));
                    // A window's script refers to the animation controller on the window's root.
                    else if (ft == typeof(WindowAnimationController) && owner != null && owner.GetComponentInParent<WindowAnimationController>(true) != null)
                        f.SetValue(holder, owner.GetComponentInParent<WindowAnimationController>(true));
                    else if (IsPart(ft)) f.SetValue(holder, MakePart(f.Name, ft, owner, depth, prefabs, with));
                }
            }
        }

        static bool IsPart(Type t) { return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(WindowAnimationController)); }

        // A part for the field: a child of the owner, or a prefab of its own; the object, or its script of the type.
        static object MakePart(string field, Type type, GameObject owner, int depth, bool prefabs, (string part, string script)[] with)
        {
            GameObject go = prefabs || field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                ? Template(field, p => Part(p, "", "UnityEngine.RectTransform")) : Part(owner, field, "UnityEngine.RectTransform");
            if (type != typeof(GameObject) && go.GetComponent(type) == null) go.AddComponent(type);
            Carry(go, field, type, with);
            Parts(go, depth - 1, false, with);
            return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }

        /// <summary>The scripts a part for the field (of the type) carries as well: those named with its field, its type or
        /// a script it carries already in with or s_with ("Child/Script": its child carries it).</summary>
        static void Carry(GameObject part, string field, Type type, params (string part, string script)[] with)
        {
            foreach (var w in with.Concat(s_with))
                if (w.part == field || (FindType(w.part) is Type t && (t.IsAssignableFrom(type) || (typeof(Component).IsAssignableFrom(t) && part.GetComponent(t) != null))))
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
