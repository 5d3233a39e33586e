using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Windows.UnityGui;
using MatchGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The scenes the code loads besides the loader and the game, each started from the host (--scene): the level editor with
// the match-3 scene that replays a level, and the effect demos.
[Collection("Engine")]
public class ScenesTests
{
    // A tap on a scene's button, by its path.
    static void Click(string path)
    {
        GameObject.Find(path).GetComponent<Button>().onClick.Invoke();
        Play.Frames(1);
    }

    // A state as JSON with its keys in order (a decoded table keeps them in another order).
    static string Json(Hashtable state)
    {
        object Sorted(object v) => v is IDictionary d ? new SortedDictionary<string, object>(d.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => Sorted(d[k])))
            : v is IList l ? l.Cast<object>().Select(Sorted).ToList() : v;
        return System.Text.Json.JsonSerializer.Serialize(Sorted(state));
    }

    static GameElementColor.Color?[] Field() => Enumerable.Range(0, 108).Select(i => Play.Colour(i / 12, i % 12)).ToArray();

    [Fact]
    public void EditorSavesThePlayersStateAsALevelOnTheServerAndALevelPlayedIsReplayedToTheSameFieldInTheTestScene()
    {
        using (var play = new Play(pastTutorials: false))
        {
            Tutorial.CompleteAllTutorials();
            Application.Quit();

            // The level editor on the player's saved state: its save panel, opened for the server, saves the state under
            // the name typed in its field, and the server gives it back equal; a level it does not hold is a server error.
            play.Boot("match3editor");
            Click("SavePanel/SaveToServer");
            var name = GameObject.Find("SavePanel/_inputField").GetComponent<InputField>();
            name.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
            name.text = "level_edited";
            name.OnDeselect(null);
            string level = "level_edited";
            Click("SavePanel/panel/Save");
            var deadline = System.DateTime.UtcNow.AddSeconds(10);
            EngineLoop.Run(() => play.GameServer.Requests.Any(r => r.StartsWith("save_levels?")) || System.DateTime.UtcNow > deadline);
            var levels = Object.FindObjectOfType<Server.ServerLoadLevelController>();
            Hashtable saved = Play.Part<Game.Prefs.Data>(Game.State.player, "prefs").GetData();
            Assert.NotEmpty(saved);
            Assert.Equal(Json(saved), Json(levels.GetGameStateFromServer(level).gamestate));
            Assert.Throws<Server.ServerErrorException>(() => levels.GetGameStateFromServer("level_9999"));
            Application.Quit();

            // The game, in the editor's mode it kept: the quest level's moves are recorded from the start, and the level's
            // editor menu copies their history to the clipboard (and to a file).
            play.Boot();
            Play.Tap(Map.Map.Instance.m_HUD.m_QuestsButton);
            Play.Frames(2);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
            for (int move = 0; move < 2; move++)
            {
                var (from, to, _) = Play.FindSwap(3, GameElementColor.Color.Red);
                Play.Swap(from, to);
            }
            var field = Field();
            Play.Frames(5);   // the moves' effects over
            Click("MatchGame/UI/GameStatus/EditorMenu/History");
            string history = (string)AndroidJavaObject.Calls.Last(c => c.ClassName == "jp.ne.donuts.uniclipboard.Clipboard" && c.Member == "setText").Args[0];
            Assert.Equal(history, File.ReadAllText(Path.Combine(Application.temporaryCachePath, "LevelsHistory", "level_0001.json")));

            // The tester's tool replays the history on the level's file: the test scene plays the moves from the level's
            // start to the same field; its editor's menu goes back to the editor.
            ReplayManager replays = ReplayManager.Instance;
            replays.StopRecord();
            Assert.True(replays.LoadLevel(Path.Combine(Resources.RootPath, "Match3Levels", "level_0001.json"), history));
            replays.Play();
            Assert.Equal("match3game", SceneManager.GetActiveScene().name);
            Play.Tap(Play.Part<UnityUISimpleButton>(Play.Shown<Match3GameTaskWindow>(), "m_okBtn"));
            // A move's cascade of refills may take a minute of play (the recording waited for it as long).
            for (int i = 0; i < 240 && replays.IsPlaying; i++) Play.Frames(0.5f);
            Assert.False(replays.IsPlaying);
            Play.Settle();
            Assert.Equal(field, Field());
            Play.Frames(5);   // the replayed moves' effects over
            Click("MatchGame/UI/GameStatus/EditorMenu/Back");
            Assert.Equal("match3editor", SceneManager.GetActiveScene().name);
            play.NoFaults();
        }
    }

    // A button DemoRoot made for one of its demos, by its label.
    static Button DemoButton(string label) => Object.FindObjectsOfType<Button>()
        .Single(b => b.transform.Find("Text")?.GetComponent<Text>().text == label);

    [Fact]
    public void DemoButtonPlaysItsExplosionsOnTheFieldAndANumberKeyLoadsTheSceneItNames()
    {
        using (var play = new Play(scene: "MainScene"))
        {
            var effects = Object.FindObjectOfType<EffectsManager>();
            // With no pod on the field a press refills it; a press with pods plays an explosion on each.
            for (int press = 0; press < 3 && effects.m_effectsTopRoot.childCount == 0; press++)
            {
                DemoButton("6. Destroy pod").onClick.Invoke();
                Play.Frames(0.5f);
            }
            Assert.NotEqual(0, effects.m_effectsTopRoot.childCount);
            Assert.All(effects.m_effectsTopRoot.Cast<Transform>(), t => Assert.StartsWith("Pod", t.name));
            Play.Frames(2);
            Assert.Equal(0, effects.m_effectsTopRoot.childCount);   // each is gone after its time

            // Each explosion plays from the cell (3, 3): its wave destroys the pieces it passes over (the whole field, as far
            // as the host's explosions reach), whose cells are then filled with new ones.
            var field = Object.FindObjectOfType<GameField>();
            foreach (string size in new[] { "Small", "Medium", "Horizontal", "Vertical", " Big", "Extra Big" })
            {
                var pieces = field.GameObjects.ToArray();
                Play.Tap(DemoButton("Explosion " + size));
                Play.Frames(2);
                Assert.All(field.GameObjects, piece => Assert.True(piece != null && !pieces.Contains(piece), size));
            }

            Input.SetKey(KeyCode.Alpha2, true);
            Play.Frames(0.2f);
            Input.SetKey(KeyCode.Alpha2, false);
            Assert.Equal("TrailTestScene", SceneManager.GetActiveScene().name);
            play.NoFaults();
        }
    }
}
