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
}
