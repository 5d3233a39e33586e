using System;
using System.Collections.Generic;
using System.IO;
using Game;
using UnityEngine;
using Xunit;

// Story and meta-progression rules through the first commit's managers, each driven at the manager method its window or
// the town calls.
[Collection("Engine")]
public class StoryTests
{
    readonly List<string> m_Errors = new List<string>();

    public StoryTests()
    {
        EngineLoop.Reset();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "story-tests-" + Guid.NewGuid().ToString("N"));
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); };
        State.current = State.player = new GameState();
    }

    [Fact]
    public void PrestigeRankProgressFollowsTheThresholdsOfTheRanksConfig()
    {
        // What the HUD's prestige counter shows.
        var ranks = new Map.PrestigeRanksManager();
        ranks.Load();   // default-prestige_ranks: 0, 50, 150
        Assert.Equal(1f, ranks.GetRankProgress(new SafeInt(0)));
        Assert.Equal(1.5f, ranks.GetRankProgress(new SafeInt(25)));
        Assert.Equal(2.25f, ranks.GetRankProgress(new SafeInt(75)));
        Assert.Equal(3f, ranks.GetRankProgress(new SafeInt(150)));
        Assert.Equal(new Vector2Int(25, 100), ranks.GetRankAmountProgress(new SafeInt(75)));
        Assert.Equal(new Vector2Int(-1, -1), ranks.GetRankAmountProgress(new SafeInt(150)));
        Assert.Equal(150, ranks.RankPrestige(9));   // clamped to the top rank
        Assert.Empty(m_Errors);
    }
}
