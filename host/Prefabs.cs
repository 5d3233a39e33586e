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
            // The puzzle window: its pieces' grids, and beside them the window's counter of pieces and the part shown once
            // the puzzle waits to be dug, with the dig button; its close button.
            Window("PuzzleWindow", "PuzzleContentController PuzzleWindowUGUI", false, Closed(w =>
            {
                var puzzle = w.GetComponentInChildren<PuzzleWindowUGUI>(true);
                puzzle.DigButton.transform.SetParent(((GameObject)Field(puzzle, "_completePart")).transform, false);
                Wire(w, "PuzzleWindowUGUI", "DigButton", "OnDiggingButtonClick");
            }),
                ("_puzzleEmpty", "PuzzleEmptySettings"), ("_puzzle", "PuzzleSetting"),
                ("_puzzleLayout", "UnityEngine.UI.GridLayoutGroup"), ("_puzzleOutlineLayout", "UnityEngine.UI.GridLayoutGroup"));
            Window("QuestWindow", "Quests.QuestWindowUGUI", false, Closing(w => LevelItem(((GameObject)Field(w.GetComponentInChildren<Quests.QuestWindowUGUI>(true), "_levelPrefab"))
                .GetComponent<Quests.QuestLevelItem>()), "m_CloseButton"), ("_levelPrefab", "Quests.QuestLevelItem"));
            Window("DecorShopWindow", "Game.Windows.UnityGui.DecorationsWindow", false, Closing(ShopItem, "_exitButton"), ("ItemPrefab", "Game.Windows.UnityGui.DecorationItem"));
            // The match-3's windows; the task and reward windows' scripts sit beside their animation controller.
            Window("Match3/M3GameTaskWindow", "Game.Windows.UnityGui.Match3GameTaskWindow", true, Closing(StartBonuses, "m_okBtn", "m_closeBtn"), ("m_rootHints", "Hint/UnityEngine.RectTransform"));
            Window("Match3/RenvevoM3GameCompleteWindow", "Game.Windows.UnityGui.Currency.GameCompleteUnityUI");
            Window("Match3/RenvevoM3RewardGameWindow", "uGui.M3.M3RewardGameWindow", true, RewardWindow, ("_panelHud", "Panel/UnityEngine.RectTransform"));
            Window("Match3/RenvevoM3GameLostWindow", "Game.Windows.UnityGui.Match3GameLostWindow", false, Closing(null, "m_addStepsButton"));
            Window("LostLiveWindow", "Game.Windows.UnityGui.LostLiveWindow", true, Closing(null, "m_closeButton", "m_replayButton"));
            // Replaying a lost level on the last life offers the best start booster: an icon and a motivation (a term, none
            // here) for each kind.
            Window("Match3/M3UseIntroBonusOnReplayWindow", "Game.Windows.UnityGui.Match3UseIntroBonusOnReplayWindow", true, Closing(prefab =>
            {
                var offer = prefab.GetComponent<Game.Windows.UnityGui.Match3UseIntroBonusOnReplayWindow>();
                typeof(Game.Windows.UnityGui.Match3UseIntroBonusOnReplayWindow).GetField("m_PossibleBonusIcons", Fields).SetValue(offer,
                    Array.ConvertAll(Enum.GetNames(typeof(MatchGame.IntroductoryBonusesController.Match3StartingBonusType)), Blank));
                typeof(Game.Windows.UnityGui.Match3UseIntroBonusOnReplayWindow).GetField("m_PossibleBonusMotivations", Fields).SetValue(offer, new[] { "", "", "" });
            }, "m_UseBonusButton", "m_BuyBonusButton", "m_closeBtn"));
            Resources.RegisterPrefab("Windows/UUI/IAPSideInfo", () => Template("IAPSideInfo", SideInfo));
            // The leave window's two states: before the first move and after it, each with its buttons to leave and to replay;
            // its close button goes back to the level, as the leave warning's does.
            Window("ExitWindow", "Game.Windows.UnityGui.ExitWindow", false, Closed(w => Listed(w, "Game.Windows.UnityGui.ExitWindow", "m_states", 2),
                "CloseButton", "m_exitBeforeActionButton", "m_replayBeforeActionButton", "m_exitAfterActionButton", "m_replayAfterActionButton"));
            Window("Match3/M3LeaveWarningWindow", "Game.Windows.UnityGui.Match3LeaveWarningWindow", false, Closed(null, "CloseButton", "m_ExitMatch3Button"));
            // The level's booster shop, and the windows of too few coins and of the coin shop they lead to.
            Window("Match3/M3BuyBonusesWindow", "Game.Windows.UnityGui.Match3BuyBonusesWindow", true, Closing(BoosterShop, "m_CloseButton"));
            Window("Match3/HelpTitle", null);
            Window("Match3/Tutorial/TutorialDialogBoxWindow", "TutorialDialogBox", true, null);
            // The lives windows (full, and one regenerating with the offer beside it), the shops of premium coins (its
            // products) and of magic dust, the window of too few coins, an offer's details.
            Window("HealthCompleteWindow", "HealthCompleteWindow", false, Closing(null, "m_CloseButton"));
            Window("RenvevoHealthInProgressWindow", "Game.Windows.UnityGui.LifesUnityUI", false, Closing(null, "m_CloseButton"));
            Window("RenvevoCoinsShopWindow", "Game.Windows.UnityGui.Currency.CoinsUnityUI", false, Closing(null, "m_closeButton"),
                ("ItemPrefab", "Game.Windows.UnityGui.Currency.CoinItemUnityUI"));
            Window("CurrencyShopWindow", "Game.Windows.UnityGui.Currency.MagicDustUnityUI", false, Closing(null, "m_CloseButton"),
                ("ItemPrefab", "Game.Windows.UnityGui.Currency.MagicDustItemUnityUI"));
            Window("NoCoinsWindow", "Map.Store.NoCoins", true, Closing(null, "m_buyButton", "m_closeButton"));
            Window("IAPDetailWindow", "Game.Windows.UnityGui.Currency.CoinsIconUnityUI", false, w => Offer(w, "Game.Windows.UnityGui.Currency.CoinsIconUnityUI", 6));
            // The daily bonus (a day of the cycle each), the reward window that shows what is given (its chest, a prize for
            // each kind, the button that takes them), the coupon window, the mail window with its button that takes the gifts.
            Window("DailyBonusWindow", "Game.Windows.UnityGui.Currency.DailyBonusUnityUI", false, w => Listed(w, "Game.Windows.UnityGui.Currency.DailyBonusUnityUI", "items", 7,
                (day, i) => { Listed(day.gameObject, "DailyBonusItem", "icons", 4); Listed(day.gameObject, "DailyBonusItem", "texts", 4); }));
            Window("CommonRewardWindow", "Game.Windows.UnityGui.CommonRewardWindow", false, RewardChest);
            Window("CouponWindow", "Game.Windows.UnityGui.Currency.CouponUnityUI");
            Window("MailWindow", "Game.MailsWindow", false, w => Pressed(w.transform.Find("Window").gameObject, "Ok", w.GetComponentInChildren<Game.MailsWindow>(true).OnClickOkButton));
            // The settings window: its buttons, the sound switches (each a toggle and a slider that answers a tap) and the
            // language popup.
            Window("RenvevoSettingsWindow", "SettingsButtonsWindow Game.Windows.UnityGui.SettingsGUI", false, Closed(SettingsWindow),
                ("m_musicSlider", "UnityEngine.EventSystems.EventTrigger"), ("m_sfxSlider", "UnityEngine.EventSystems.EventTrigger"),
                ("m_VibrationSlider", "UnityEngine.EventSystems.EventTrigger"));
            // The windows the town's bottom panel opens for the selected object or location, and the one that tells of too
            // little dust.
            Window("BuildingInfoWindow", "Map.UnityGui.BuildInformationUUI", false, Closed(BuildingInfo), ("Title", "UnityEngine.UI.Text"), ("Description", "UnityEngine.UI.Text"));
            Window("LocationInfoWindow", "Map.UnityGui.LocationInfoUUI", false, Closed(null), ("Title", "UnityEngine.UI.Text"), ("Description", "UnityEngine.UI.Text"));
            Window("SelectElementsWindow", "Game.SelectElementSkinWindow", false, Closed(SkinToggles));
            // The dust offer: its close button, and its buy button, which the editor wires to buy the missing dust for coins.
            Window("NoGameCurrencyWindow", "Map.Store.NoGameCurrencyWindow", true, Closing(w => UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(Part(w.transform.Find("Window").gameObject,
                "BuyButton", "UnityEngine.UI.Image", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>().onClick, w.GetComponent<Map.Store.NoGameCurrencyWindow>().OnBuyBtnClick, false), "m_closeButton"));
            // The building cut-scene's effects: the star over a reward building, the popup of a decoration's count, and
            // the cloud over a decoration replaced by another, by its size.
            Resources.RegisterPrefab("build_upgrade_effect", () => Template("build_upgrade_effect", p => Part(p, "", "UnityEngine.Animator")));
            Resources.RegisterPrefab("Decoration_grab", () => Template("Decoration_grab", p => { Part(p, "", "Game.PopupBuildDecoration"); Parts(p, 2, false); }));
            foreach (string size in new[] { "1x1", "2x2", "2x2_mass", "3x3", "4x4" })
                Resources.RegisterPrefab("decoration_upgrade_effect_" + size, () => Template("decoration_upgrade_effect_" + size, p => Part(p, "", "UnityEngine.ParticleSystem")));
            Resources.RegisterPrefab("Prefabs/AlertPrefab", () => Of("AlertPrefab", "Game.Windows.UnityGui.AlertMessage"));   // a message over the town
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
            // The effects demo's explosions of pods and chests: a particle system that is gone after its time.
            foreach (string explosion in new[] { "Pod1_explosion", "Pod2_explosion", "Chest_1_effect", "Chest_2_effect", "Chest_3_effect" })
                Resources.RegisterPrefab(explosion, () => Template(explosion, p => Part(p, "", "UnityEngine.ParticleSystem", "DestroyEffect")));
            // The win-counter event's panel on the level's win window: its milestones' reward widgets on a grid.
            Resources.RegisterPrefab("Windows/UUI/WinCounterEvent", () => Template("WinCounterEvent", p =>
            {
                Part(p, "", "UnityEngine.RectTransform", "WinCounterEventUnityUI");
                Parts(p, 2, false, ("rewardRoot", "UnityEngine.UI.GridLayoutGroup"));
                Listed(p, "WinCounterEventUnityUI", "rewardWidgets", 3);
            }));
            // A timed event's window, its script beside its animation controller.
            Window("RenvevoEventsWindow", "Game.EventWindow", true, Closed(EventWindow), ("_eventLevelPrefab", "Quests.EventQuestLevelItem"));
            // The finisher's window with a level item (default_finisher's finisher has one level), its reward window with the
            // button the editor wires, and the quest reward window that its reward's scroll scene squeezes.
            Window("FinisherWindow", "Quests.FinisherWindowUGUI", false, Closed(w => Listed(w, "Quests.FinisherWindowUGUI", "_levels", 1, (item, i) => LevelItem(item))));
            Window("FinisherRewardWindow", "Quests.FinisherRewardWindow", false, w => Wire(w, "Quests.FinisherRewardWindow", "m_RewardButton", "OnGetRewardClick"));
            Window("QuestRewardWindow", "Quests.QuestRewardWindow");
            Window("LeaderboardWindow", null, false, Leaderboards);
            // The rank-up window: its labels of the rank and of its prize, and its button, which the editor wires to close
            // it (the prize is taken as it closes).
            Window("RankUpWindow", "Game.Windows.UnityGui.RankUpWindow", false, Closed(null, "OkButton"));
            // The achievements' window and the item it copies for each: its three stars, its states (in progress, complete) and
            // its price.
            Window("AchievementsWindow", "Game.Windows.UnityGui.Achievements.AchievementsUnityUI", false, Closed(null), ("ItemPrefab", "Game.Windows.UnityGui.Achievements.AchievementsItemUnityUI"),
                ("Levels", "UnityEngine.UI.Image"), ("Levels", "UnityEngine.UI.Image"), ("Levels", "UnityEngine.UI.Image"),
                ("States", "UnityEngine.RectTransform"), ("States", "UnityEngine.RectTransform"), ("Cost", "UnityEngine.UI.Text"));
            // The story's windows: the chest of a dug puzzle's rewards, a character's help desire and building desire, the
            // comics, a found collection item and the collections.
            Window("ChestReward", "Game.Windows.UnityGui.ChestRewardWindow", false, ChestReward);
            Window("CharacterHelpDesireInfoWindow", "Map.UnityGui.CharacterHelpDesireInfoWindow", false, Closing(null, "m_closeButton"));
            Window("CharacterDesireInfoWindow", "Map.UnityGui.CharacterDesireInformationWindow", false, Closed(null));
            // The location desire's window: a task item copied for each group of buildings, its take-reward and exit buttons
            // (which the editor wires to close it) and its chest.
            Window("CharacterLocationDesireInfoWindow", "Map.UnityGui.CharacterLocationDesireInformationWindow", false, Closing(null, "_buttonExit", "m_TakeRewardButton"));
            Resources.RegisterPrefab("Windows/UUI/Content/ChestPrizes/SmallIconHeart_icon", () => Of("SmallIconHeart_icon", "RewardParams", "Map.Prizes.ChestReward"));
            Window("ComicsWindow", "Map.ComicsWindowUGUI", false, Closing(ComicsWindow, "ComicsButton"));
            Window("CollectionGrabWindow", "uGui.CollectionGrabWindow", true, null);
            Window("CollectionsWindow", "Map.CollectionsWindow", false, Closing(CollectionsWindow, "m_CloseButton"), ("m_SingleItemPrefab", "Game.Windows.UnityGui.CollectionSingleItem"),
                ("m_CompositeItemPrefab", "Game.Windows.UnityGui.CollectionCompositeItem"), ("m_CompositeItemPartPrefab", "Game.Windows.UnityGui.CollectionCompositeItemPart"),
                ("m_ScrollContentToHandle", "UnityEngine.UI.GridLayoutGroup"));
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
            {
                bonus.GetType().GetField("m_BonusType", Fields).SetValue(bonus, (MatchGame.IntroductoryBonusesController.Match3StartingBonusType)i);
                bonus.transform.SetParent(window.transform.Find("Window"), false);   // shown and hidden with the window
            });
        }

        // A window whose named buttons close it as the editor wires them: the button's window event (UnityUISimpleBase.Fsm)
        // hides the window before the button's own action runs.
        static Action<GameObject> Closing(Action<GameObject> build, params string[] buttons)
        {
            return prefab =>
            {
                build?.Invoke(prefab);
                foreach (var button in prefab.GetComponentsInChildren<Game.Windows.UnityGui.UnityUISimpleBase>(true).Where(b => buttons.Contains(b.name)))
                {
                    button.Fsm = prefab.GetComponent<WindowAnimationController>();
                    button.FsmEventName = "Hide";
                }
            };
        }

        // A window with a button of its own (no script's field) that the editor wires to close it, as it wires the others named.
        static Action<GameObject> Closed(Action<GameObject> build, string button = "CloseButton", params string[] others)
        {
            return Closing(prefab =>
            {
                build?.Invoke(prefab);
                Part(prefab.transform.Find("Window").gameObject, button, "UnityEngine.UI.Image", "UnityEngine.UI.Button", "Game.Windows.UnityGui.UnityUISimpleButton");
            }, others.Append(button).ToArray());
        }

        // The booster shop's goods, a pack of each kind for premium coins, and an icon for each kind. The packs are the
        // editor's data, which the code does not hold: here one piece each, at the prices the replay window asks for one
        // start booster (Match3UseIntroBonusOnReplayWindow), the hammer at the lowest.
        static void BoosterShop(GameObject prefab)
        {
            var shop = prefab.GetComponent<Game.Windows.UnityGui.Match3BuyBonusesWindow>();
            var goods = new System.Collections.Generic.List<Game.Windows.UnityGui.Match3PurchaseableBonusItem>();
            var icons = new System.Collections.Generic.List<Sprite>();
            foreach (var (type, price) in new[] { (Game.Windows.UnityGui.Match3PurchaseableBonusItem.Match3PurchaseableBonusType.Bomb, 50),
                (Game.Windows.UnityGui.Match3PurchaseableBonusItem.Match3PurchaseableBonusType.FirstIntroductory, 50),
                (Game.Windows.UnityGui.Match3PurchaseableBonusItem.Match3PurchaseableBonusType.SecondIntroductory, 70),
                (Game.Windows.UnityGui.Match3PurchaseableBonusItem.Match3PurchaseableBonusType.ThirdIntroductory, 90) })
            {
                goods.Add(new Game.Windows.UnityGui.Match3PurchaseableBonusItem { m_Type = type, m_CountInPack = new SafeInt(1),
                    m_Currency = Game.Currency.CurrencyType.Premium, m_Price = new SafeInt(price) });
                icons.Add(Blank(type.ToString()));
            }
            typeof(Game.Windows.UnityGui.Match3BuyBonusesWindow).GetField("m_AllGoods", Fields).SetValue(shop, goods);
            typeof(Game.Windows.UnityGui.Match3BuyBonusesWindow).GetField("m_AllBonusesIcons", Fields).SetValue(shop, icons);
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

        // The offer beside a window: its product's name, price and discount badge, a place for each of its rewards, its buy button.
        static void SideInfo(GameObject prefab)
        {
            Part(prefab, "", "UnityEngine.RectTransform", "IAPSideInfoUnityUI");
            Parts(prefab, 2, false);
            Offer(prefab, "IAPSideInfoUnityUI", 6);
        }

        // An offer's places for its rewards, and its discount on a badge of its own.
        static void Offer(GameObject owner, string script, int count)
        {
            Component offer = owner.GetComponentInChildren(FindType(script), true);
            Items(offer.gameObject, offer, "layouts", count, (layout, i) => { });
            Part(offer.gameObject, "Discount/Badge");
            ((Component)offer.GetType().GetField("discount", Fields).GetValue(offer)).transform.SetParent(offer.transform.Find("Discount/Badge"), false);
        }

        // The reward window's placer of its effect beside the script, a prize for each of the eight kinds, and its button
        // that takes them.
        static void RewardChest(GameObject prefab)
        {
            GameObject window = prefab.transform.Find("Window").gameObject;
            Part(window, "", "EffectPlacer");
            Parts(window, 2, false);
            Listed(window, "Game.Windows.UnityGui.CommonRewardWindow", "rewardParams", 8);
            var chest = window.GetComponent<Game.Windows.UnityGui.CommonRewardWindow>();
            GameObject take = ((GameObject)typeof(Game.Windows.UnityGui.CommonRewardWindow).GetField("GetRewardButton", Fields).GetValue(chest));
            Pressed(take.transform.parent.gameObject, take.name, chest.StartFly);
        }

        /// <summary>A button under the owner (the part of that name) whose press, as the editor wires it, calls the method.</summary>
        static void Pressed(GameObject owner, string name, UnityEngine.Events.UnityAction method)
        {
            UnityEditor.Events.UnityEventTools.AddPersistentListener(Part(owner, name, "UnityEngine.UI.Image", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>().onClick, method);
        }

        /// <summary>The script's labels sit on panels of their own, which the script hides with them.</summary>
        static void Panels(Component script, params string[] labels)
        {
            foreach (string label in labels)
                ((Component)script.GetType().GetField(label, Fields).GetValue(script)).transform.SetParent(Part(script.gameObject, label + "Panel").transform, false);
        }

        // A shop item's amount and prestige labels sit on panels; its buy buttons (green, and grey while the player cannot
        // pay) buy. The shop's exit button tells the shop it closes (and its window event closes it).
        static void ShopItem(GameObject prefab)
        {
            var shop = prefab.GetComponentInChildren<Game.Windows.UnityGui.DecorationsWindow>(true);
            var item = shop.ItemPrefab.GetComponent<Game.Windows.UnityGui.DecorationItem>();
            Panels(item, "m_amount", "m_PrestigeCount");
            foreach (var buy in new[] { item.m_BuyButtonGreen, item.m_BuyButtonGrey })
                UnityEditor.Events.UnityEventTools.AddPersistentListener(buy.onClick, item.OnBuyClick);
            ((Component)Field(shop, "_exitButton")).gameObject.AddComponent<Game.Windows.UnityGui.UnityUISimpleButton>();
            Wire(prefab, "Game.Windows.UnityGui.DecorationsWindow", "_exitButton", "OnCloseButtonClick");
        }

        // The building's window: its prestige labels sit on panels, the building's icon is fitted to a blank background.
        static void BuildingInfo(GameObject prefab)
        {
            var window = prefab.GetComponentInChildren<Map.UnityGui.BuildInformationUUI>(true);
            Panels(window, "PrestigePoints", "PrestigePointsX2");
            window.transform.Find("_background").GetComponent<UnityEngine.UI.Image>().sprite = Blank("background");
        }

        // The skin window: for each colour a toggle per level of its pieces, one of them on at a time, each showing its
        // skin's image.
        static void SkinToggles(GameObject prefab)
        {
            var window = prefab.GetComponentInChildren<Game.SelectElementSkinWindow>(true);
            foreach (string colour in new[] { "_greenElements", "_blueElements", "_redElements", "_yellowElements" })
            {
                var group = Part(window.gameObject, colour + "Group", "UnityEngine.UI.ToggleGroup").GetComponent<UnityEngine.UI.ToggleGroup>();
                Items(window.gameObject, window, colour, Enum.GetValues(typeof(MatchGame.GameElementColor.Level)).Length, (skin, i) =>
                {
                    var toggle = ((Game.SelectElementSkinWindow.SelectElementDescription)skin).ElementToggle;
                    toggle.targetGraphic = toggle.gameObject.AddComponent<UnityEngine.UI.Image>();
                    toggle.group = group;
                });
            }
        }

        /// <summary>The panels a town object shows above it, each named as the code asks for it: the build confirmation,
        /// the info, the demolition and work progress, the garden's and the master house's bubbles (this one with a blank
        /// image of its colour's piece for each level).</summary>
        public static Map.MapObjectHUD.Base[] MapHuds()
        {
            return new[] { "Build", "Info", "Destroy", "ProgressBar", "InformerGarden", "InformerMaster" }.Select(name => Template(name, p =>
            {
                Part(p, "", "Map.MapObjectHUD." + name);
                Parts(p, 2, false);
                var master = p.GetComponent<Map.MapObjectHUD.InformerMaster>();
                foreach (string colour in master != null ? new[] { "_greenSprites", "_redSprites", "_yellowSprites", "_blueSprites" } : new string[0])
                    typeof(Map.MapObjectHUD.InformerMaster).GetField(colour, Fields).SetValue(master,
                        Enumerable.Range(0, Enum.GetValues(typeof(MatchGame.GameElementColor.Level)).Length).Select(i => Blank(colour + i)).ToArray());
            }).GetComponent<Map.MapObjectHUD.Base>()).ToArray();
        }

        // The leaderboards: the prestige board's tab and the friends' tab, each with the prefabs it copies onto its content
        // (a category's header, a splitter, the loading mark, a row with its badges and kind icons), and a toggle of a group
        // for each, which the editor wires to show its tab; the prestige tab's exit button hides the window.
        static void Leaderboards(GameObject prefab)
        {
            GameObject window = prefab.transform.Find("Window").gameObject;
            var group = Part(window, "Tabs", "UnityEngine.RectTransform", "UnityEngine.UI.ToggleGroup").GetComponent<UnityEngine.UI.ToggleGroup>();
            foreach (string script in new[] { "LeaderboardPrestigeTab", "LeaderboardFriendsTab" })
            {
                GameObject tab = Part(window, script, "UnityEngine.RectTransform", script);
                Component c = tab.GetComponent(script);
                foreach ((string field, string part) in new[] { ("m_Category", "LeaderboardCategoryItem"), ("m_Splitter", null), ("m_LoadingProgress", null), ("PrestigeboardItem", "LeaderboardItem") })
                {
                    FieldInfo f = c.GetType().GetField(field, Fields);
                    if (f == null) continue;
                    GameObject made = Template(field, p =>
                    {
                        Part(p, "", "UnityEngine.RectTransform");
                        if (part != null) Part(p, "", part);
                        Parts(p, 2, false);
                    });
                    if (made.GetComponent<LeaderboardItem>() is LeaderboardItem row)
                    {
                        Sprites(row, "m_AvailableSpritesForBadge", 3);
                        Sprites(row, "m_AvailableSpritesForItemTypeIcon", Enum.GetValues(typeof(LeaderboardItemType)).Length);
                    }
                    f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)made : made.GetComponent(f.FieldType));
                }
                Parts(tab, 2, false);
                var toggle = Part(group.gameObject, script + "Toggle", "UnityEngine.RectTransform", "UnityEngine.UI.Toggle").GetComponent<UnityEngine.UI.Toggle>();
                toggle.isOn = script == "LeaderboardPrestigeTab";
                toggle.group = group;
                UnityEditor.Events.UnityEventTools.AddPersistentListener(toggle.onValueChanged, tab.SetActive);
                tab.SetActive(toggle.isOn);
            }
            window.GetComponentInChildren<LeaderboardPrestigeTab>(true).m_ExitWindowButton.FsmEventName = "Hide";
        }

        // Blank pictures for a script's array of sprites.
        static void Sprites(Component script, string field, int count)
        {
            script.GetType().GetField(field, Fields).SetValue(script, Enumerable.Range(0, count).Select(i => Blank(field + i)).ToArray());
        }

        // The event window: its level items' prefab, its finish button's image and a row for each reward count.
        static void EventWindow(GameObject prefab)
        {
            var window = prefab.GetComponent<Game.EventWindow>();
            LevelItem(((GameObject)typeof(Game.EventWindow).GetField("_eventLevelPrefab", Fields).GetValue(window)).GetComponent<Quests.EventQuestLevelItem>());
            var finish = (UnityEngine.UI.Button)typeof(Game.EventWindow).GetField("_finishButton", Fields).GetValue(window);
            finish.image = finish.gameObject.AddComponent<UnityEngine.UI.Image>();
            foreach (FieldInfo f in typeof(Game.EventWindow).GetFields(Fields))
                if (f.FieldType == typeof(UnityEngine.UI.Text) && f.Name.EndsWith("Count"))
                    ((Component)f.GetValue(window)).transform.SetParent(Part(prefab, f.Name + "Row").transform, false);
        }

        // A level item: its button, wired in the editor to start the level, and its pictograph of the level's field (a cell
        // of each kind and room for the field's cells).
        static void LevelItem(Component item)
        {
            UnityEditor.Events.UnityEventTools.AddPersistentListener(item.gameObject.AddComponent<UnityEngine.UI.Button>().onClick, ((Quests.BaseQuestLevelItem)item).OnClick);
            foreach (string sprite in new[] { "CellSpriteAvailable", "CellSpriteComplete" })
                typeof(Quests.BaseQuestLevelItem).GetField(sprite, Fields).SetValue(item, Blank(sprite));
            ((UnityEngine.UI.Image)typeof(Quests.BaseQuestLevelItem).GetField("PictographImage", Fields).GetValue(item)).rectTransform.sizeDelta = new Vector2(120f, 90f);
        }

        // A button of the script that the editor wires to one of its methods.
        static void Wire(GameObject owner, string script, string button, string method)
        {
            Component c = owner.GetComponentInChildren(FindType(script), true);
            object part = c.GetType().GetField(button, Fields).GetValue(c);
            GameObject go = part as GameObject ?? ((Component)part).gameObject;
            var onClick = (go.GetComponent<UnityEngine.UI.Button>() ?? go.AddComponent<UnityEngine.UI.Button>()).onClick;
            UnityEditor.Events.UnityEventTools.AddPersistentListener(onClick, (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), c, method));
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

        // ---- the story: quests, puzzles, desires, collections ----

        /// <summary>The scripts the town's popups (over a quest's building or a character) carry beside their own: what
        /// draws the popup and its text (with the text's sub-mesh), the animator of a talk popup's cloud, the place its prizes fly from, and a quest popup's touch area
        /// (its box).</summary>
        public static readonly (string part, string script)[] Popups =
        {
            ("PopupVisible", "UnityEngine.SpriteRenderer"), ("m_CloudAnimationGO", "UnityEngine.Animator"), ("TMPro.TextMeshPro", "UnityEngine.MeshRenderer"), ("TMPro.TextMeshPro", "SubMesh/TMPro.TMP_SubMesh"),
            ("TMPro.TextMeshPro", "SubMesh/UnityEngine.MeshRenderer"), ("Map.Minions.PopupTouch", "PrizeTarget"),
            ("Map.Minions.PopupQuestTouch", "UnityEngine.BoxCollider2D"),
        };

        /// <summary>A character of the town: its movement over the town (resting one to three seconds between its walks, a
        /// step of its walk in 0.3 s, home after three places visited) and its talk, the popups over it.</summary>
        public static GameObject Citizen(Quests.CitizenName name)
        {
            return Template(name.ToString(), prefab =>
            {
                Part(prefab, "", "Map.MinionMoveModel", "Map.MinionMoveLogic", "Map.Minions.ScenarioCitizenTalk", "Map.Minions.ScenarioCitizen");
                prefab.GetComponent<Map.Minions.ScenarioCitizen>().charName = name;
                foreach (var (field, value) in new (string, object)[] { ("_sleepMinTime", 1f), ("_sleepMaxTime", 3f), ("_travelSpeed", 0.3f), ("_numberTravelObjects", 3) })
                    typeof(Map.MinionMoveModel).GetField(field, Fields).SetValue(prefab.GetComponent<Map.MinionMoveModel>(), value);
                Parts(prefab, 2, false, Popups);
            });
        }

        // The chest of rewards: the places of one, three or five prizes, an icon (small and large) of each kind of prize, which
        // flies to its counter, the effect the chest shows, and its button that sends the prizes flying.
        static void ChestReward(GameObject prefab)
        {
            var chest = prefab.GetComponentInChildren<Game.Windows.UnityGui.ChestRewardWindow>(true);
            Part(chest.gameObject, "", "EffectPlacer");
            Parts(chest.gameObject, 2, false);
            foreach (int count in new[] { 1, 3, 5 })
            {
                GameObject root = Part(chest.gameObject, "Prizes" + count, "UnityEngine.RectTransform");
                chest.m_rewardParams.Add(new Game.Windows.UnityGui.RootParams { m_mainRoot = root,
                    m_rootDirection = Enumerable.Range(0, count).Select(i => Part(root, "Prize" + i, "UnityEngine.RectTransform")).ToArray() });
            }
            var types = (System.Collections.Generic.List<Game.Windows.UnityGui.RewardType>)Field(chest, "_rewardTypes");
            foreach (Game.Windows.UnityGui.RewardName name in Enum.GetValues(typeof(Game.Windows.UnityGui.RewardName)))
                types.Add(new Game.Windows.UnityGui.RewardType { _RewardName = name,
                    _smallIcon = Of(name + "_small", "RewardParams", "Map.Prizes.ChestReward"), _largeIcon = Of(name + "_large", "RewardParams", "Map.Prizes.ChestReward") });
            Wire(chest.gameObject, "Game.Windows.UnityGui.ChestRewardWindow", "GetRewardButton", "StartFly");
        }

        // The comics window: a page for each puzzle's comic (by its cut-scene's id).
        static void ComicsWindow(GameObject prefab)
        {
            var comics = prefab.GetComponentInChildren<Map.ComicsWindowUGUI>(true);
            var quests = new Quests.GameQuestsConfig();
            quests.LoadInGame();
            foreach (var puzzle in quests.Puzzles.Where(p => !string.IsNullOrEmpty(p.CutsceneID)))
            {
                var page = Part(comics.gameObject, puzzle.CutsceneID, "UnityEngine.RectTransform", "ComicsPageUGUI").GetComponent<ComicsPageUGUI>();
                typeof(ComicsPageUGUI).GetField("m_id", Fields).SetValue(page, puzzle.CutsceneID);
                page.gameObject.SetActive(false);
                ((System.Collections.Generic.List<ComicsPageUGUI>)Field(comics, "m_comics")).Add(page);
            }
        }

        // The collections window: its pages' dots, each with its button.
        static void CollectionsWindow(GameObject prefab)
        {
            Parts(((Component)Field(prefab.GetComponentInChildren<Game.Windows.UnityGui.ContentPaging>(true), "m_DotPrefab")).gameObject, 1, false);
        }

        // A script's field, declared on its type or a base type.
        static object Field(object owner, string field)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, Fields) is FieldInfo f) return f.GetValue(owner);
            return null;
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

        // The fog over the locations not yet open: a part for each location, with its sprite and its icon (named after the
        // location), which a touch reaches and over which a quest that opens the location shows its popup.
        public static void Darkness(GameObject prefab)
        {
            Map.Darkness darkness = prefab.AddComponent<Map.Darkness>();
            var parts = new System.Collections.Generic.List<Map.DarknessPart>();
            foreach (Quests.GameLocationsManager.LocationNumber location in Enum.GetValues(typeof(Quests.GameLocationsManager.LocationNumber)))
                if (location > 0)
                {
                    Map.DarknessPart part = Part(prefab, location.ToString(), "Map.DarknessPart", "Map.DarknessPartTouch", "Map.DarknessPartQuest").GetComponent<Map.DarknessPart>();
                    part.m_PartId = (int)location;
                    typeof(Map.DarknessPart).GetField("m_IconName", Fields).SetValue(part, part.DesignName + "_icon");
                    Parts(part.gameObject, 2, false);
                    parts.Add(part);
                }
            darkness.m_DynamicDarknessParts = parts.ToArray();
            Parts(prefab, 3, false);
        }

        // The town's objects, their art in the map's sprite collection "Town": one for each the map-objects config
        // describes, with a level for each level it has a cost for (from 0, each at its number's place); the buildings
        // quests start from can show their quest, the tavern the puzzle to dig. What the object is its id tells: a
        // decoration ("d_") takes a cell, any number of them may be bought, and it is moved and demolished; a building
        // ("b_") takes three by three cells and is upgraded; a broken one ("_broken") stays where it is, and a broken
        // decoration is restored (upgraded) to the decoration its id names without "_broken". A master house
        // ("b_masterHouse_" emerald, ruby, gold or water: of the green, red, yellow or blue pieces) and a garden
        // ("b_garden", ten dust a minute) carry the script of their work. The tavern's keeper, Bernardo, lives in the
        // tavern and comes out of it at its spawn cell. A touch on the object reaches it.
        public static Map.MapObject[] MapObjects(tk2dSpriteCollectionData art)
        {
            var sprites = new System.Collections.Generic.List<tk2dSpriteDefinition>();
            var quests = new Quests.GameQuestsConfig();
            quests.LoadInGame();
            var questBuildings = quests.Puzzles.SelectMany(p => p.Quests).Select(q => q.InitBuilding).ToList();
            var objects = new System.Collections.Generic.List<Map.MapObject>();
            foreach (var descr in Map.GameMapObjectsConfig.Instance.Descrs)
                objects.Add(Template(descr.Key, prefab =>
                {
                    string id = descr.Key;
                    if (id.StartsWith("b_masterHouse_"))
                        typeof(Map.Buildings.MasterHouse).GetField("_masterColor", Fields).SetValue(prefab.AddComponent<Map.Buildings.MasterHouse>(),
                            (Map.MapObjectHUD.InformerMaster.InformerColor)Array.IndexOf(new[] { "emerald", "ruby", "gold", "water" }, id.Substring(14)));
                    if (id == "b_garden")
                    {
                        var garden = prefab.AddComponent<Map.Buildings.PrizeBuilding>();
                        garden.dailyPrizes = new[] { new Map.Buildings.PrizeBuilding.DailyPrize { buildingLevel = 1, prizeType = Game.Currency.CurrencyType.Game, prizeCount = 10 } };
                        garden.m_ElementsCraftTimes = new[] { 60 };
                    }
                    Map.MapObject mapObject = prefab.AddComponent<Map.MapObject>();
                    prefab.AddComponent<Map.MapObjectTouch>();
                    mapObject.identifier = id;
                    mapObject.SetCollectionID("Town");
                    mapObject.isDecoration = id.StartsWith("d_");
                    mapObject.broken = id.EndsWith("_broken");
                    mapObject.columns = mapObject.rows = mapObject.isDecoration ? 1 : 3;
                    mapObject.maxCount = mapObject.isDecoration ? -1 : 1;
                    mapObject.selectable = true;
                    mapObject.moveable = !mapObject.broken;
                    mapObject.destroyable = mapObject.isDecoration;
                    mapObject.upgradeable = !mapObject.isDecoration;
                    mapObject.reconstructable = mapObject.isDecoration && mapObject.broken;
                    mapObject.possibleUpgrades = mapObject.reconstructable ? new[] { id.Substring(0, id.Length - 7) } : new string[0];
                    mapObject.levels = new Map.MapObjectLevel[descr.Value.Cost.Count];
                    for (int level = 0; level < descr.Value.Cost.Count; level++)
                    {
                        mapObject.levels[level] = Part(prefab, "level" + level).AddComponent<Map.MapObjectLevel>();
                        mapObject.levels[level].level = level;
                        // The level's look: a blank sprite of the object's size.
                        sprites.Add(new tk2dSpriteDefinition(id + "_" + level, Vector3.zero, new Vector3(0.36f * mapObject.columns, 0.42f * mapObject.rows, 0f)));
                        art.spriteDefinitions = sprites.ToArray();   // in the collection before the sprite shows it
                        var sprite = Part(prefab, "level" + level + "/sprite").AddComponent<tk2dSprite>();
                        sprite.SetSprite(art, sprites.Count - 1);
                        mapObject.levels[level].sprites = new tk2dBaseSprite[] { sprite };
                    }
                    // Each level's walking grid: its corner cell is where a citizen comes to it, and the door of a building
                    // that has one (the tavern, where Bernardo lives and comes out at its spawn cell) is beside it.
                    mapObject.hasDoor = id.StartsWith("b_tavern");
                    foreach (var level in mapObject.levels)
                    {
                        level.NavigationGrid = Part(level.gameObject, "NavigationGrid").AddComponent<Map.MapObjectNavigationGrid>();
                        level.NavigationGrid.ObjectNavCell = mapObject.hasDoor
                            ? new[] { new Map.MapObjectNavigationGrid.NavCell { Type = Map.MapObjectNavigationGrid.CellType.Spawn },
                                new Map.MapObjectNavigationGrid.NavCell { Column = 1, Type = Map.MapObjectNavigationGrid.CellType.Door } }
                            : new[] { new Map.MapObjectNavigationGrid.NavCell { Type = Map.MapObjectNavigationGrid.CellType.Open } };
                    }
                    if (questBuildings.Contains(id)) prefab.AddComponent<Map.MapObjectQuest>();
                    if (id == "b_tavern") prefab.AddComponent<Map.MapObjectPuzzle>();
                    Parts(prefab, 3, false);
                    if (mapObject.hasDoor) mapObject.levels[1].initNames.Add(Quests.CitizenName.Bernardo);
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
            // A priced button's currency icons and price background are images of their own, apart from the button's.
            foreach (var button in prefab.GetComponentsInChildren<Game.Windows.UnityGui.UnityUIButtonWithPrice>(true))
                foreach (string image in new[] { "m_GameCurrencyIcon", "m_PremiumCurrencyIcon", "m_PriceBackground" })
                    typeof(Game.Windows.UnityGui.UnityUIButtonWithPrice).GetField(image).SetValue(button, Part(button.gameObject, image, "UnityEngine.UI.Image").GetComponent<UnityEngine.UI.Image>());
            var hud = prefab.GetComponent<Game.Windows.UnityGui.UguiHud>();
            // The to-do button's check mark is an image of its own, apart from the button's.
            var todo = hud.m_ToDoListButton.GetComponent<uGui.HUD.ToDoListButton>();
            typeof(uGui.HUD.ToDoListButton).GetField("_checkMark", Fields).SetValue(todo, Part(todo.gameObject, "_checkMark", "UnityEngine.UI.Image").GetComponent<UnityEngine.UI.Image>());
            // The prestige bar and the rank each sit on a panel of their own, which a visited town's HUD hides.
            foreach (Component c in new Component[] { hud.m_PrestigeProgress.m_ProgressBar, hud.m_PrestigeProgress.m_Rank })
                c.transform.SetParent(Part(c.transform.parent.gameObject, c.name + "Panel", "UnityEngine.RectTransform").transform, false);
            // The quest-stars counter: its panel (which the code hides and shows, as a visited town's HUD does) holds the
            // button, then the point stars fly to, and counts the stars; the button shows the quest window (the window its
            // click shows is set in the editor).
            GameObject counter = Part(prefab, "QuestStars", "UnityEngine.RectTransform", "Map.QuestStarsCounter");
            hud.m_QuestStarsButton.transform.SetParent(counter.transform, false);
            Part(counter, "StarPoint", "UnityEngine.RectTransform");
            Parts(counter, 2, false);
            Shows(hud.m_QuestStarsButton, "QuestWindow");
        }

        /// <summary>A button whose click shows the named window (its window, event and operation set as the editor sets
        /// them).</summary>
        static void Shows(Game.Windows.UnityGui.UnityUISimpleBase button, string window)
        {
            button.WindowName = window;
            button.FsmEventName = "Show";
            typeof(Game.Windows.UnityGui.UnityUISimpleBase).GetField("m_Operation", Fields).SetValue(button, Game.Windows.UnityGui.UnityUISimpleBase.Operation.Show);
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
                Parts(go, 1, false);
                init?.Invoke(go.GetComponent(item), i);
                if (f.FieldType.IsArray) list[i] = part; else list.Add(part);
            }
            f.SetValue(c, list);
        }

        // A window's show and hide animations: blank clips of half a second, each ending with the event its controller
        // waits for.
        static readonly RuntimeAnimatorController s_windowAnimations = WindowAnimations();

        static RuntimeAnimatorController WindowAnimations()
        {
            var animations = new RuntimeAnimatorController();
            foreach (string state in new[] { "ShowWindow", "HideWindow" })
                animations.triggerStates[state] = new AnimationClip { name = state, length = 0.5f,
                    events = new[] { new AnimationEvent { time = 0.5f, functionName = "End" + state + "Animation" } } };
            return animations;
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
                prefab.GetComponent<Animator>().runtimeAnimatorController = s_windowAnimations;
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
            // the particles of a start booster's explosion (its effect reads their system)
            ("m_explosionParticles", "UnityEngine.ParticleSystem"),
            // the target controller's displays of one target, and of each of two
            ("m_OneTargetFormatters", "MatchGame.TargetUIFormatter"), ("m_TwoTargetsFirstFormatters", "MatchGame.TargetUIFormatter"),
            ("m_TwoTargetsSecondFormatters", "MatchGame.TargetUIFormatter"),
        };

        static readonly string[] s_colours = { "blue", "red", "green", "yellow", "Black", "White" };

        /// <summary>The match-3's controllers (on the object tagged GameController) with the parts they refer to; the
        /// factory's prefabs with their views, each colour's view naming its sprites in the elements' sheet
        /// (Elements/Elements: a blank sprite per colour and level).</summary>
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
        }

        public static Sprite Blank(string name)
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
            // Its particles are a burst of a second (the engine's default lifetime is five), so they are back in their pool
            // before the level can end.
            for (Type t = type; t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (f.GetValue(asset) is ParticleSystem particles) { var main = particles.main; main.startLifetime = 1f; }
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
            ("m_ToDoListButton", "uGui.HUD.ToDoListButton"),
            ("uGui.HUD.TopPanelController", "UnityEngine.CanvasGroup"),
            ("uGui.HUD.TopPanelController", "Panel/UnityEngine.RectTransform"),
            ("_createdButtonRoot", "UnityEngine.CanvasGroup"),
            ("Map.EnergyTimerCounter", "UnityEngine.Animator"),
            // the places on the HUD's lives icon and premium coins button that won lives and coins fly to
            ("m_LifeIconButton", "PrizeTarget"), ("m_CoinsButton", "PrizeTarget"),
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
