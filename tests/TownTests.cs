using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Map.Prizes;
using UnityEngine;
using Xunit;

// Town jobs through the first commit's own code, driven on the engine stand-in's frame loop.
[Collection("Engine")]
public class TownTests
{
    readonly List<string> m_Errors = new List<string>();

    public TownTests()
    {
        EngineLoop.Reset();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "town-tests-" + Guid.NewGuid().ToString("N"));
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); };
    }

    // The map's own Awake/OnEnable wire the quest system and HUD, which need the whole synchronised start (server,
    // art prefabs); the prize path uses only the map's transform, Dirty flag and prize list, so they are skipped here.
    class PrizeMap : Map.Map { void Awake() { } }

    static Map.Map ActiveMap()
    {
        var go = new GameObject("Map");
        go.SetActive(false);
        Map.Map map = go.AddComponent<PrizeMap>();
        map.enabled = false;                  // no Update/LateUpdate of the unloaded map
        go.SetActive(true);
        map.prizes.map = map;                 // as Map.OnEnable does
        return map;
    }

    [Fact]
    public void CoinsPrizeIsGrantedOnceLeavesTheSaveAtOnceAndTheMapWhenItLands()
    {
        State.current = State.player = new GameState();      // as State.Awake does
        Map.Map map = ActiveMap();
        Coins.Autocollect = false;                           // waits for the player's tap
        int before = State.current.PremiumCurrency.Val;

        // As SpecialCitizensController grants a desire's coins.
        var coins = map.prizes.Create(new Vector3(2f, 1f, 0f), "coins") as Coins;
        Assert.NotNull(coins);
        coins.SetCount(25);
        int completed = 0;
        coins.complete = () => completed++;
        EngineLoop.RunFrames(60);                            // drops and waits for a tap
        Assert.Equal(25, Convert.ToInt32(((System.Collections.Hashtable)Assert.Single(map.prizes.ToArrayList()))["count"]));

        map.Dirty = false;
        coins.Collect();
        coins.Collect();                                     // a second tap while it flies
        Assert.Equal(before + 25, State.current.PremiumCurrency.Val);
        Assert.True(map.Dirty);
        Assert.Empty(map.prizes.ToArrayList());
        Assert.Single(map.prizes.prizes);

        EngineLoop.RunFrames(60);                            // 0.8 s flight
        Assert.Empty(map.prizes.prizes);
        Assert.Equal(1, completed);
        Assert.False(coins);
        Assert.Equal(before + 25, State.current.PremiumCurrency.Val);
        Assert.Empty(m_Errors);
    }

    [Fact]
    public void DecorationSpaceIsTheNearestFreeFootprintInsideAnOpenLocation()
    {
        State.current = State.player = new GameState();
        State.current.LastOpenLocationId = 10;                // first location open, second still dark
        var go = new GameObject("Map");
        go.SetActive(false);                                  // only the map's reference is needed
        Map.Map map = go.AddComponent<Map.Map>();
        map.LocationsManager.Load();                          // as Map.OnEnable does
        Map.MapObject occupant = go.AddComponent<Map.MapObject>();

        // Columns 0-3 lie in location 10, columns 4-5 in location 20; (1,1), (2,1) and (1,2) are taken.
        var cells = new List<Map.MapCellsController.MapCellInfoDescr>();
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 4; y++)
                cells.Add(new Map.MapCellsController.MapCellInfoDescr(x, y, (x == 1 && y == 1) || (x == 2 && y == 1) || (x == 1 && y == 2), (byte)(x < 4 ? 10 : 20)));
        var controller = new Map.MapCellsController(map, cells.ToArray(), 6, 4, 0, 0, occupant);

        Vector2 pos;
        Assert.True(controller.FindFreeSpaceForDecoration(1, 1, 2, 2, 10, out pos));
        Assert.Equal(new Vector2(2, 2), pos);
        Assert.True(controller.FindFreeSpaceForDecoration(3, 0, 2, 2, 10, out pos));   // (3,0) would reach into location 20
        Assert.Equal(new Vector2(2, 2), pos);
        Assert.False(controller.FindFreeSpaceForDecoration(4, 0, 1, 1, 20, out pos));  // a dark location is never offered
        Assert.False(controller.FindFreeSpaceForDecoration(0, 0, 3, 3, 10, out pos));  // no 3x3 clear of the taken cells
        Assert.True(controller.GetSpaceAroundCell(2, 2, 3, new Vector2(1, 1), out pos));
        Assert.Equal(new Vector2(2, 2), pos);
        Assert.False(controller.GetSpaceAroundCell(3, 3, 5, new Vector2(1, 1), out pos));
        Assert.Empty(m_Errors);
    }
}
