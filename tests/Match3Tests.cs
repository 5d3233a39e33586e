using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MatchGame;
using UnityEngine;
using Xunit;

// Match-3 jobs through the first commit's own code on the engine stand-in. The art prefabs the scene wires into the
// factory and effect controller are not shipped, so each is a bare object carrying the script the code looks for.
[Collection("Engine")]
public class Match3Tests
{
    readonly List<string> m_Errors = new List<string>();
    GameObjectsFactory m_Factory;

    public Match3Tests()
    {
        EngineLoop.Reset();
        Application.DataRoot = Path.Combine(Path.GetTempPath(), "match3-tests-" + Guid.NewGuid().ToString("N"));
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) m_Errors.Add(c + "\n" + s); };

        var prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        Func<string, Type, GameObject> prefab = (name, script) =>
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs.transform, false);
            if (script != null) go.AddComponent(script);
            return go;
        };

        var ui = new GameObject("UI").AddComponent<UiController>();
        ui.m_cellViewRoot = new GameObject("cells");
        ui.m_GameObjectsView = new GameObject("elements");
        ui.m_ChainsView = new GameObject("chains");

        // The level scene's controller object (see GameControllerBase.InitComponents); the GameController script stays
        // disabled so OnEnable does not load a level file, and the level counts as still being set up (Inited).
        var root = new GameObject("GameController") { tag = "GameController" };
        root.SetActive(false);
        root.AddComponent<GameController>().enabled = false;
        root.AddComponent<TaskManager>();
        root.AddComponent<BlockerController>();
        root.AddComponent<GameFieldController>();
        root.AddComponent<RecycleController>();
        var music = root.AddComponent<MusicEditor>();
        m_Factory = root.AddComponent<GameObjectsFactory>();
        m_Factory.m_cellViewPrefab = prefab("cell", typeof(CellView));
        m_Factory.m_blueColorPrefab = prefab("blue", typeof(GameElementColorView));
        m_Factory.m_ChainPrefab = prefab("chain", typeof(ChainView));
        var effects = root.AddComponent<EffectController>();
        foreach (FieldInfo f in typeof(EffectController).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            if (f.FieldType == typeof(GameObject)) f.SetValue(effects, prefab(f.Name, null));
        root.SetActive(true);
        music.Init();                         // as GameController.OnEnable does
    }

    CellView Cell(int row, int column)
    {
        CellView cell = m_Factory.CreateCell(new GameObjectsFactory.CellDescription { m_row = row, m_column = column, m_type = CellBase.CellType.Fill });
        cell.ElementView = m_Factory.CreateGameElement(new GameObjectsFactory.ElementDescription
            { m_type = GameElementBase.ElementType.Color6, m_colour = GameElementColor.Color.Blue, m_Row = row, m_Column = column });
        return cell;
    }

    ChainView Chain(ChainModel.ChainLevels level, CellView first, CellView second)
    {
        // As ChainController.Init does for each of the level's chain descriptions.
        ChainView chain = m_Factory.CreateChain(new GameObjectsFactory.ChainDescription { m_Level = level,
            m_FirstElementRow = first.CellModel.m_row, m_FirstElementColumn = first.CellModel.m_column,
            m_SecondElementRow = second.CellModel.m_row, m_SecondElementColumn = second.CellModel.m_column });
        GameControllerBase.BlockerController.ChainController.AddChain(chain);
        return chain;
    }

    [Fact]
    public void MatchTakesOneLevelOffEachChainItHitsAndTheLastLevelFreesTheElementsUnderIt()
    {
        CellView a = Cell(0, 0), b = Cell(0, 1), c = Cell(0, 2), d = Cell(1, 2);
        var elements = new[] { a.ElementView, b.ElementView, c.ElementView, d.ElementView };
        ChainView strong = Chain(ChainModel.ChainLevels.Level2, a, b);   // both ends in the match: hit once
        ChainView weak = Chain(ChainModel.ChainLevels.Level1, c, d);

        // A match of three in row 0, as TurnPlayerLogic queues it.
        int done = 0;
        new DeleteElementsCommand(new[] { a, b, c }, false, false).Play(() => done++);
        Assert.Equal(1, done);

        BlockerController blockers = GameControllerBase.BlockerController;
        Assert.Equal(ChainModel.ChainLevels.Level1, strong.ChainModel.Level);
        Assert.True(blockers.IsCellUnderBlocker(a) && blockers.IsCellUnderBlocker(b));
        Assert.Equal(ChainModel.ChainLevels.None, weak.ChainModel.Level);
        Assert.False(blockers.IsCellUnderBlocker(c) || blockers.IsCellUnderBlocker(d));
        Assert.Equal(1, blockers.ChainController.ChainsCount);
        // Chained elements are shielded by the hit, whether or not the chain breaks.
        Assert.Equal(elements, new[] { a.ElementView, b.ElementView, c.ElementView, d.ElementView });

        int processed = 0;
        GameControllerBase.TaskManager.ProcessTask(() => processed++);   // the broken chain's KillChainTask
        Assert.Equal(1, processed);
        Assert.False(weak);
        Assert.True(strong);
        Assert.Empty(m_Errors);
    }
}
