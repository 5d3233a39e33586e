using System;
using System.Linq;
using Game;
using Game.Windows.UnityGui;
using Map;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Town jobs from the host's start with a player past the tutorials, by the game's own buttons and touches: browsing the
// town, building, moving and demolishing, a garden's prize, element skins, the fog over the locations, a location's info
// and its opening by a quest, a broken decoration's restoration.
[Collection("Engine")]
public class TownJobTests
{
    static Map.Map Town => Map.Map.Instance;

    // A button of the town's bottom panel.
    static T Button<T>(string field) where T : UnityUISimpleBase
    {
        return Play.Part<T>(Town.m_HUD.GetComponentInChildren<BottomPanelController>(true), field);
    }

    // The bottom panel's first upgrade button (the one it copies for further choices).
    static UnityUIButtonWithPrice Upgrade()
    {
        return Play.Part<System.Collections.Generic.List<UnityUIButtonWithPrice>>(Town.m_HUD.GetComponentInChildren<BottomPanelController>(true), "m_UpgradeButtons")[0];
    }

    /// <summary>A selected town object dragged by the finger until it is over the cell (x, y): the screen pixels the
    /// object's move turns into that many cells at the camera's zoom.</summary>
    static void Drag(MapObject mo, int x, int y)
    {
        Vector2 world = Town.Cell2WorldPosition(x, y) - (Vector2)mo.transform.localPosition;
        float pixel = Town.mapPanZoom.GetOrthographicSize() * 2f / Main.Instance.camera3D.pixelHeight;
        Play.Touch(mo.gameObject, world / pixel);
    }

    [Fact]
    public void DecorationIsBoughtPlacedMovedAndDemolishedAndTheTownIsLoadedAgainOnTheNextStart()
    {
        using (var play = new Play())
        {
            // The store lists the decorations the config sells; the tree costs 50 of the player's 400 dust.
            Play.Tap(Town.m_HUD.m_BuildingsStoreButton);
            var shop = Play.Shown<DecorationsWindow>();
            Assert.Equal(new[] { "d_tree", "d_bush", "d_heartPond" }, Enumerable.Range(0, 3).Select(i => shop.GetDecorationItem(i).Description.Id));
            Assert.Equal(400, State.current.GameCurrency.Val);
            Vector3 view = Main.Instance.camera3D.transform.localPosition;
            Vector2 centre = Town.World2CellPosition(view.x, view.y);
            Assert.True(shop.GetDecorationItem(0).m_BuyButtonGreen.gameObject.activeInHierarchy);
            shop.GetDecorationItem(0).m_BuyButtonGreen.onClick.Invoke();
            Play.Frames(2);

            // The new tree waits for its place on the free cell at the view's centre; over the town hall it cannot be
            // placed.
            MapObject tree = Town.MapObjectsController.movingObject;
            MapObject bush = Town.MapObjectsController.FindExistingObject("d_bush");
            Assert.Equal("d_tree", tree.identifier);
            Assert.Equal(centre, new Vector2(tree.x, tree.y));
            var build = (Map.MapObjectHUD.Build)tree.GetHUD("Build");
            Drag(tree, 41, 41);
            Assert.False(build.yesButton.gameObject.activeSelf);
            Drag(tree, 56, 50);
            Play.Touch(build.yesButton.gameObject);
            Assert.False(tree.newCreated);
            Assert.Equal((56, 50), (tree.x, tree.y));
            Assert.Same(tree, Town.MapCellsController.GetCell(56, 50).m_MapObject);
            Assert.Equal(350, State.current.GameCurrency.Val);

            // The bush, selected, is moved: left over the town hall it goes back to its cell at the next tap on the map;
            // over free cells it stays there.
            Play.Touch(bush.gameObject);
            Assert.Same(bush, Town.MapObjectsController.selectedObject);
            Assert.True(Button<UnityUIButtonWithPrice>("m_DestroyButton").gameObject.activeSelf);
            Drag(bush, 41, 41);
            Play.Touch(Town.mapPanZoom.gameObject);
            Assert.Equal((52, 46), (bush.x, bush.y));
            Play.Touch(bush.gameObject);
            Drag(bush, 58, 50);
            Assert.Equal((58, 50), (bush.x, bush.y));
            Assert.Same(bush, Town.MapCellsController.GetCell(58, 50).m_MapObject);
            Assert.Null(Town.MapCellsController.GetCell(52, 46).m_MapObject);

            // The old tree is demolished for 10 dust: it goes when its demolition time is up.
            MapObject oldTree = Town.MapObjectsController.FindExistingObject("d_tree");
            Play.Touch(oldTree.gameObject);
            Play.Tap(Button<UnityUIButtonWithPrice>("m_DestroyButton"));
            Assert.Equal(340, State.current.GameCurrency.Val);
            Assert.True(oldTree.destroy.Destroying());
            Play.Frames(11);
            Assert.False(oldTree);
            Assert.Null(Town.MapCellsController.GetCell(50, 46).m_MapObject);

            // A building selected shows its info button, which opens the window about it.
            Play.Touch(Town.MapObjectsController.FindExistingObject("b_playerHouse").gameObject);
            Play.Tap(Button<UnityUIAnimatedButton>("m_InfoButton"));
            var building = Play.Shown<Map.UnityGui.BuildInformationUUI>();
            Assert.Equal("obj_b_playerHouse_name", Play.Part<I2.Loc.Localize>(building, "Title").Term);
            Play.Tap(building.transform.Find("CloseButton").GetComponent<UnityEngine.UI.Button>());
            Assert.False(Play.Open(building));
            Play.Touch(Town.mapPanZoom.gameObject);

            // With too little dust the store offers the tree no more, and its grey button opens the dust offer instead, whose
            // buy button buys the 10 missing for coins.
            State.current.GameCurrency = new SafeInt(40);   // no job of the town gives dust back in a few taps
            Play.Tap(Town.m_HUD.m_BuildingsStoreButton);
            var item = Play.Shown<DecorationsWindow>().GetDecorationItem(0);
            Assert.False(item.m_BuyButtonGreen.gameObject.activeSelf);
            item.m_BuyButtonGrey.onClick.Invoke();
            Play.Frames(1);
            var offer = Play.Shown<Map.Store.NoGameCurrencyWindow>();
            Assert.Equal(10, offer.m_amount);
            Assert.Equal(40, State.current.GameCurrency.Val);
            int coins = State.current.PremiumCurrency.Val;
            Play.Tap(offer.transform.Find("Window/BuyButton").GetComponent<UnityEngine.UI.Button>());
            Assert.Equal((50, coins - offer.m_coinsAmount), (State.current.GameCurrency.Val, State.current.PremiumCurrency.Val));
            Assert.False(Play.Open(offer));
            // The store's exit button closes it.
            Play.Tap(Town.m_HUD.m_BuildingsStoreButton);
            var store = Play.Shown<DecorationsWindow>();
            Play.Tap(Play.Part<UnityEngine.UI.Button>(store, "_exitButton"));
            Assert.False(Play.Open(store));
            play.NoFaults();

            // The next start lays the town out as it was left.
            Application.Quit();
            play.Boot();
            var layout = Town.MapObjectsController.mapObjects.Where(m => m.isDecoration).Select(m => (m.identifier, m.x, m.y)).OrderBy(m => m.x).ToArray();
            Assert.Equal(new[] { ("d_bush_broken", 54, 46), ("d_tree", 56, 50), ("d_bush", 58, 50) }, layout);
            play.NoFaults();
        }
    }

    // A click on a prize lying on the map, as the engine hands it to the prize under the mouse.
    static void Take(Map.Prizes.Base prize) { prize.SendMessage("OnMouseUpAsButton"); }

    [Fact]
    public void GardenDropsItsPrizeWhenItsTimeIsUpAndATapTakesIt()
    {
        using (var play = new Play())
        {
            // The garden's first prize is ready since the first start: its bubble drops it and a tap on it takes 10 dust.
            MapObject garden = Town.MapObjectsController.FindExistingObject("b_garden");
            var bubble = (Map.MapObjectHUD.InformerGarden)garden.GetHUD("InformerGarden");
            Play.Touch(bubble.m_InformerTouch.gameObject);
            var prize = Assert.IsType<Map.Prizes.Dust>(Assert.Single(Town.prizes.prizes));
            Assert.Same(garden, prize.mapObject);
            // Taken, it is granted at once, and once only, and saved no more while it flies to the dust counter; then it is
            // gone.
            Take(prize);
            Take(prize);
            Assert.Equal(410, State.current.GameCurrency.Val);
            Assert.Empty(Town.prizes.ToArrayList());
            Assert.Single(Town.prizes.prizes);
            Play.Frames(1);
            Assert.Empty(Town.prizes.prizes);

            // The next is a minute away: the garden's button, selected, drops nothing before then, and the prize after it.
            Play.Touch(garden.gameObject);
            var button = Button<UnityUIButtonWithPrice>("m_GardenButton");
            Play.Tap(button);
            Assert.Empty(Town.prizes.prizes);
            Assert.StartsWith("Ready in 00:5", GameObject.Find("Canvas/Alerts").GetComponentInChildren<AlertMessage>().m_text.text);
            // A return to the front with no pause before it (the engine sends one at the start too) takes no time off.
            EngineLoop.SendToAll("OnApplicationPause", false);
            Play.Tap(button);
            Assert.Empty(Town.prizes.prizes);
            Play.Frames(60);
            Play.Tap(button);
            prize = Assert.IsType<Map.Prizes.Dust>(Assert.Single(Town.prizes.prizes));
            Take(prize);
            Play.Frames(1);
            Assert.Equal(420, State.current.GameCurrency.Val);
            play.NoFaults();
        }
    }

    [Fact]
    public void MasterHouseOpensTheSkinWindowAndTheChosenSkinIsSaved()
    {
        using (var play = new Play())
        {
            // The emerald master house at level 1 opens the green pieces' first two skins, the newest chosen.
            Play.Touch(Town.MapObjectsController.FindExistingObject("b_masterHouse_emerald").gameObject);
            Play.Tap(Button<UnityUIAnimatedButton>("m_ChangeElementSkinButton"));
            var window = Play.Shown<SelectElementSkinWindow>();
            var green = Play.Part<SelectElementSkinWindow.SelectElementDescription[]>(window, "_greenElements").Select(d => d.ElementToggle).ToArray();
            Assert.Equal(new[] { true, true, false }, green.Take(3).Select(t => t.interactable));
            Assert.Equal(new[] { false, true, false }, green.Take(3).Select(t => t.isOn));
            Assert.Equal(1, State.player.elementLevels.GetLevelByKey(ItemLevel.ElementKey.Green));

            // The player picks the first skin; it is saved, and kept on the next start.
            green[0].OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.Equal(new[] { true, false }, green.Take(2).Select(t => t.isOn));
            Assert.Equal(0, State.player.elementLevels.GetLevelByKey(ItemLevel.ElementKey.Green));
            Play.Tap(window.transform.Find("CloseButton").GetComponent<UnityEngine.UI.Button>());
            Assert.False(Play.Open(window));
            play.NoFaults();
            Application.Quit();
            play.Boot();
            Assert.Equal(0, State.player.elementLevels.GetLevelByKey(ItemLevel.ElementKey.Green));
            play.NoFaults();
        }
    }

    /// <summary>Two fingers on the map moved apart or together from one spread to another (screen pixels), as NGUI hands
    /// each finger's touch to the map in turn.</summary>
    static void Pinch(float from, float to)
    {
        GameObject map = Town.mapPanZoom.gameObject;
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var fingers = new[] { new UICamera.MouseOrTouch { pos = centre - new Vector2(from / 2f, 0f) }, new UICamera.MouseOrTouch { pos = centre + new Vector2(from / 2f, 0f) } };
        Action<int, string, object> send = (id, message, value) =>
        {
            UICamera.currentTouchID = id;
            UICamera.currentTouch = fingers[id];
            map.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        };
        send(0, "OnPress", true);
        send(1, "OnPress", true);
        for (int step = 1; step <= 5; step++)
        {
            float spread = from + (to - from) * step / 5f;
            fingers[0].pos = centre - new Vector2(spread / 2f, 0f);
            fingers[1].pos = centre + new Vector2(spread / 2f, 0f);
            send(0, "OnDrag", null);
            send(1, "OnDrag", null);
            Play.Frames(0.1f);
        }
        send(1, "OnPress", false);
        send(0, "OnPress", false);
        UICamera.currentTouchID = -1;
        Play.Frames(2);
    }

    [Fact]
    public void TownIsPannedAndZoomedWithinItsBoundsAndTheTavernKeeperWalksIt()
    {
        using (var play = new Play())
        {
            // A finger dragged over the map moves the town with it.
            Camera camera = Main.Instance.camera3D;
            GameObject map = Town.mapPanZoom.gameObject;
            Vector3 start = camera.transform.localPosition;
            float size = camera.orthographicSize, pixel = size * 2f / camera.pixelHeight;
            Play.Touch(map, new Vector2(-200f, 100f));
            Play.Frames(2);
            Assert.Equal(start.x + 200f * pixel, camera.transform.localPosition.x, 0.01f);
            Assert.Equal(start.y - 100f * pixel, camera.transform.localPosition.y, 0.01f);

            // However far it is dragged, the view stops at the town's edge (its cells reach x 35.64).
            Play.Touch(map, new Vector2(-100000f, 0f));
            Play.Frames(3);
            Assert.Equal(Town.mapPanZoom.panBounds.xMax - size * camera.aspect, camera.transform.localPosition.x, 0.01f);

            // Two fingers spread twice as far apart zoom in twice; pinched together, the view widens only to its widest.
            Pinch(100f, 201f);
            Assert.Equal(size / 2f, camera.orthographicSize, 0.01f);
            Pinch(300f, 10f);
            Assert.Equal(Town.mapPanZoom.pinchMax, camera.orthographicSize, 0.01f);

            // The tavern's keeper walks out of it over the town's open cells, a cell at a time, works beside the objects
            // he comes to and, three of them visited, goes into his tavern and out again.
            var bernardo = Map.Minions.SpecialCitizensController.Instance.GetCitizen(Quests.CitizenName.Bernardo).Model;
            var cells = new System.Collections.Generic.List<(int, int)> { (bernardo.Minion.Row, bernardo.Minion.Column) };
            bool worked = false, home = false;
            for (int i = 0; i < 1200 && !(home && bernardo.gameObject.activeSelf); i++)
            {
                Play.Frames(0.1f);
                var cell = (bernardo.Minion.Row, bernardo.Minion.Column);
                if (cell != cells.Last()) cells.Add(cell);
                worked |= bernardo.State == MinionMoveModel.MoveState.Work;
                home |= worked && !bernardo.gameObject.activeSelf;
            }
            Assert.True(worked && home && bernardo.gameObject.activeSelf, "worked " + worked + " home " + home);
            Assert.True(cells.Count > 10);
            Assert.All(cells.Zip(cells.Skip(1)), step => Assert.Equal(1, Math.Abs(step.First.Item1 - step.Second.Item1) + Math.Abs(step.First.Item2 - step.Second.Item2)));
            play.NoFaults();
        }
    }

    [Fact]
    public void DarkLocationIsShownForAWhileWhenItsFogIsTapped()
    {
        using (var play = new Play())
        {
            // The player has the first eight locations open; the ninth's fog, tapped, lifts a little and shows its title.
            var ninth = Quests.GameQuestsSingleton.Instance.GameLocationsManager.GetDarknessPart(90);
            Assert.True(ninth.gameObject.activeInHierarchy);
            Play.Touch(ninth.gameObject);
            Assert.Same(ninth, Town.m_SelectedLocation);
            Assert.NotNull(ninth.hudsTransform.GetComponentInChildren<LocationTitle>());
            Play.Frames(4);
            Assert.Null(Town.m_SelectedLocation);
            Assert.Null(ninth.hudsTransform.GetComponentInChildren<LocationTitle>());
            play.NoFaults();
        }
    }

    // A player whose first puzzle is done (the quest line's job) with the town's first two locations open, as the
    // flashback and the second quest's tutorial leave them: the second puzzle's first quest, which opens the third
    // location (loc01's), is at hand.
    static void FirstPuzzleDone()
    {
        State.player.UsedQuests = new System.Collections.Hashtable { { "loc00", "1" } };
        State.current.LastOpenLocationId = (byte)Quests.GameLocationsManager.LocationNumber.Second;
    }

    // Back in the town from the level, the town's prestige (60) is past the second rank's threshold: its window's button closes it.
    static void RankTwo() => Play.Tap(Play.Shown<RankUpWindow>().transform.Find("OkButton").GetComponent<UnityUISimpleButton>());

    [Fact]
    public void LocationOfAPuzzleShowsItsInfoAndTheQuestRewardedWithItOpensIt()
    {
        using (var play = new Play(saved: FirstPuzzleDone))
        {
            // The third location's fog, tapped, selects it; its puzzle is in the quests config, so the bottom panel's info
            // button shows and opens the window about it.
            var locations = Quests.GameQuestsSingleton.Instance.GameLocationsManager;
            var third = locations.GetDarknessPart(30);
            Assert.Equal("loc01", third.DesignName);
            Play.Touch(third.gameObject);
            Assert.Same(third, Town.m_SelectedLocation);
            Play.Tap(Button<UnityUIAnimatedButton>("m_InfoButton"));
            var info = Play.Shown<Map.UnityGui.LocationInfoUUI>();
            Assert.Equal(("loc01_name", "loc01_description"), (Play.Part<I2.Loc.Localize>(info, "Title").Term, Play.Part<I2.Loc.Localize>(info, "Description").Term));
            Play.Tap(info.transform.Find("CloseButton").GetComponent<UnityEngine.UI.Button>());
            Assert.False(Play.Open(info));
            Play.Frames(3);   // the location is shown no more

            // Before its quest is done the town's broken decoration offers no restoration.
            MapObject broken = Town.MapObjectsController.FindExistingObject("d_bush_broken");
            Play.Touch(broken.gameObject);
            Assert.False(Upgrade().gameObject.activeSelf);
            Play.Touch(Town.mapPanZoom.gameObject);

            // The quest loc01q00, rewarded with the location: its level won, the popup over the fog gives the reward, which
            // clears the fog; the location stays open on the next start.
            var quests = Quests.GameQuestsSingleton.Instance.QuestsManager;
            Assert.Equal(("loc01q00", Quests.QuestState.Started), (quests.CurrentQuest.ID, quests.CurrentQuest.State));
            Play.Tap(Town.m_HUD.m_QuestsButton);
            Play.WinLevel();
            RankTwo();
            var popup = third.GetComponent<DarknessPartQuest>().PopupQuestTouchInstance;
            Assert.True(popup.gameObject.activeInHierarchy);
            popup.gameObject.SendMessage("OnClick");
            Play.Frames(8);
            Assert.Equal(30, locations.CurrentLocationId);
            Assert.False(third.gameObject.activeSelf);
            Assert.Equal(1, quests.GetQuestCompleteTotalCount("loc01q00"));
            Assert.Equal(Quests.PuzzleState.NeedDigging, quests.CurrentState);   // its piece was the puzzle's one
            play.NoFaults();
            Application.Quit();
            play.Boot();
            Assert.Equal(30, Quests.GameQuestsSingleton.Instance.GameLocationsManager.CurrentLocationId);
            play.NoFaults();
        }
    }

    [Fact]
    public void BrokenDecorationIsRestoredForItsCostOnceTheQuestLoc01q00IsDone()
    {
        using (var play = new Play(saved: FirstPuzzleDone))
        {
            // The quest loc01q00 done (its level won, its reward taken from the popup over the fog).
            Play.Tap(Town.m_HUD.m_QuestsButton);
            Play.WinLevel();
            RankTwo();
            Quests.GameQuestsSingleton.Instance.GameLocationsManager.GetDarknessPart(30).GetComponent<DarknessPartQuest>().PopupQuestTouchInstance.gameObject.SendMessage("OnClick");
            Play.Frames(8);

            // The broken bush, selected, offers its restoration to the bush for 50 dust; with 40 the dust offer shows the
            // 10 missing and nothing is spent.
            State.current.GameCurrency = new SafeInt(40);   // spending 360 dust in the store takes many taps
            MapObject broken = Town.MapObjectsController.FindExistingObject("d_bush_broken");
            Play.Touch(broken.gameObject);
            Assert.Equal("50", Upgrade().m_PriceLabel.text);
            Play.Tap(Upgrade());
            var offer = Play.Shown<Map.Store.NoGameCurrencyWindow>();
            Assert.Equal(10, offer.m_amount);
            Assert.Equal(40, State.current.GameCurrency.Val);
            Assert.True(broken);
            Play.Tap(Play.Part<UnityUISimpleButton>(offer, "m_closeButton"));
            Assert.False(Play.Open(offer));

            // The garden's prize brings the 10 dust; the restoration then spends the 50 and its cut-scene puts the bush, at
            // its first level, in the broken one's cell.
            Play.Touch(((Map.MapObjectHUD.InformerGarden)Town.MapObjectsController.FindExistingObject("b_garden").GetHUD("InformerGarden")).m_InformerTouch.gameObject);
            Take(Assert.Single(Town.prizes.prizes));
            Play.Frames(1);
            Assert.Equal(50, State.current.GameCurrency.Val);
            Play.Touch(broken.gameObject);
            Play.Tap(Upgrade());
            Play.Frames(3);
            Assert.Equal(0, State.current.GameCurrency.Val);
            Assert.False(broken);
            MapObject bush = Town.MapCellsController.GetCell(54, 46).m_MapObject;
            Assert.Equal(("d_bush", 1), (bush.identifier, bush.currentLevel.level));
            play.NoFaults();
        }
    }
}
