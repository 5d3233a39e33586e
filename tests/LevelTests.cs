using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Adapters;
using Game;
using Game.Windows.UnityGui;
using MatchGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Level jobs from the host's start through the game's own buttons: the first quest's level_0001 started from the town,
// won or lost or left; and the A/B tests' check against the server stand-in.
[Collection("Engine")]
public class LevelTests
{
    static bool InTown() => Map.Map.Instance.gameObject.activeSelf && !Main.Instance.synchronizer.matchGame.activeSelf;

    [Fact]
    public void QuestLevelStartedFromTheTownIsWonAndItsProgressIsSavedOnTheServer()
    {
        using (var play = new Play())
        {
            GameController game = Play.StartLevel();
            // The field is level_0001's: its three reds on the bottom row, its stone, its two targets and its moves.
            Assert.Equal("level_0001", game.m_levelID);
            Assert.Equal(3, game.TurnsLeftLogic);
            Assert.All(new[] { Play.Colour(0, 0), Play.Colour(0, 1), Play.Colour(0, 3) }, c => Assert.Equal(GameElementColor.Color.Red, c));
            Assert.IsType<GameElementStoneView>(Play.Cell(1, 0).ElementView);
            Assert.IsType<Color6Target>(GameControllerBase.TargetController.GetTarget(TargetController.TargetType.Target1));
            Assert.IsType<StoneTarget>(GameControllerBase.TargetController.GetTarget(TargetController.TargetType.Target2));

            // A swap that lines up three removes them, the field falls and refills, and a move is taken.
            var (from, to, three) = Play.FindSwap(3, GameElementColor.Color.Red);
            Play.Swap(from, to);
            Assert.All(three, v => Assert.True(v.IsGameObjectDestroy));
            Assert.All(Enumerable.Range(0, 108), i => Assert.False(Play.Cell(i / 12, i % 12).IsCellEmpty));
            Assert.Equal(2, game.TurnsLeftLogic);

            // The reds lined up beside the stone reach both targets: the win window, then the reward window.
            Play.Swap(Play.Cell(0, 2), Play.Cell(0, 3));
            Assert.True(game.IsLevelWin);
            Assert.IsNotType<GameElementStoneView>(Play.Cell(1, 0).ElementView);
            Play.Tap(Play.Shown<Game.Windows.UnityGui.Currency.GameCompleteUnityUI>().CloseButton);
            Play.Settle();
            Play.Shown<uGui.M3.M3RewardGameWindow>().transform.Find("ReturnToTown").GetComponent<Button>().onClick.Invoke();
            Play.Frames(3);
            Assert.True(InTown());
            Assert.True(Quests.GameQuestsSingleton.Instance.QuestsManager.CurrentQuest.Levels[0].IsDone);

            Application.Quit();   // the game saves on quit
            play.ServerState(state => (string)((Hashtable)((Hashtable)state["citizenTasks"])["__current"])["level_0001"] == "1");
            play.NoFaults();
        }
    }

    // level_0001's chains: a strong one (two levels) from (3, 8) up, a weak one from (3, 9) up; the blue beside them comes
    // down from (4, 10).
    [Fact]
    public void MatchTakesOneLevelOffEachChainItHitsAndTheLastLevelFreesItsCells()
    {
        using (var play = new Play())
        {
            // The field's pieces and its refill come from one seed, so no cascade after the hit reaches the chains again: the
            // game records each level for a replay, and a level that records takes a new seed; with no recording it keeps this.
            ReplayManager.Instance.StopRecord();
            Rand.Logic.seed = 1;
            GameController game = Play.StartLevel();
            BlockerController blockers = GameControllerBase.BlockerController;
            Assert.Equal(2, blockers.ChainController.ChainsCount);
            Assert.True(blockers.IsCellUnderBlocker(Play.Cell(3, 8)) && blockers.IsCellUnderBlocker(Play.Cell(3, 9)));
            var chained = new[] { Play.Cell(3, 8).ElementView, Play.Cell(3, 9).ElementView };
            GameElementBaseView third = Play.Cell(4, 10).ElementView;

            Play.Swap(Play.Cell(3, 10), Play.Cell(4, 10));
            Assert.Equal(2, game.TurnsLeftLogic);
            Assert.True(third.IsGameObjectDestroy);
            Assert.Equal(chained, new[] { Play.Cell(3, 8).ElementView, Play.Cell(3, 9).ElementView });   // shielded by the hit
            Assert.Equal(1, blockers.ChainController.ChainsCount);
            Assert.True(blockers.IsCellUnderBlocker(Play.Cell(3, 8)) && blockers.IsCellUnderBlocker(Play.Cell(4, 8)));
            Assert.False(blockers.IsCellUnderBlocker(Play.Cell(3, 9)) || blockers.IsCellUnderBlocker(Play.Cell(4, 9)));
            play.NoFaults();
        }
    }

    [Fact]
    public void LevelLostOrLeftAfterAMoveGoesBackToTheTownWithALifeLess()
    {
        using (var play = new Play())
        {
            int lives = Game.State.player.energyState.GetCurrentEnergy();
            // Closed from its task window before a move, the level goes back to the town free, the window's lock let go.
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.OpenLevel(), "m_closeBtn"));
            Play.Frames(2);
            Assert.True(InTown() && !TouchLocker.Locked());
            Assert.Equal(lives, Game.State.player.energyState.GetCurrentEnergy());

            GameController game = Play.StartLevel();
            for (int move = 0; move < 3; move++)
            {
                var (from, to, three) = Play.FindSwap(3, GameElementColor.Color.Red);
                Play.Swap(from, to);
            }
            Assert.False(game.IsLevelWin);
            Assert.Equal(GameController.GameState.FinishGame, game.State);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameLostWindow>(), "m_closeButton"));
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<LostLiveWindow>(), "m_closeButton"));
            Play.Frames(2);
            Assert.True(InTown() && !TouchLocker.Locked());
            Assert.Equal(lives - 1, Game.State.player.energyState.GetCurrentEnergy());

            // After a move the level's settings button opens the leave window: its close button goes back to the level, its
            // exit costs a life too.
            game = Play.StartLevel();
            var (a, b, _) = Play.FindSwap(3, GameElementColor.Color.Red);
            Play.Swap(a, b);
            var settings = GameObject.Find("MatchGame/UI/SettingsButton").GetComponent<Button>();
            settings.onClick.Invoke();
            Play.Frames(1);
            Play.Tap(Play.Shown<ExitWindow>().transform.Find("CloseButton").GetComponent<Button>());
            Assert.True(game.State == GameController.GameState.Playing && !TouchLocker.Locked());
            settings.onClick.Invoke();
            Play.Frames(1);
            var leave = Play.Shown<ExitWindow>();
            Assert.Equal(SettingWindowStates.AfterAction, leave.State);
            Play.Tap(Play.Part<UnityUISimpleButton>(leave, "m_exitAfterActionButton"));
            Play.Frames(2);
            Assert.True(InTown() && !TouchLocker.Locked());
            Assert.Equal(lives - 2, Game.State.player.energyState.GetCurrentEnergy());
            play.NoFaults();
        }
    }

    // The start's synchronisation asks the server whether the player tests anything: with no test, none is kept.
    [Fact]
    public void TesterCheckWithNoTestOnTheServerKeepsNoTest()
    {
        using (var play = new Play(pastTutorials: false))
        {
            Assert.Single(play.GameServer.Requests, r => r.StartsWith("check_ab_testing?"));
            Assert.False(ABTestingData.Instance.IsAbTester);
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "ab_testing_LEVELs")));
        }
    }
}
