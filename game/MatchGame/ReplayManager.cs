/*
 * Records the player's actions for each loaded level and plays a recorded level back. In
 * recording, StartRecord subscribes to TestAdapter events. Each level load starts a new Replay
 * with the current logic seed and an MD5 checksum of the level file, and later swaps, double
 * clicks, bomb activations, bought turns and bonus choices are appended as TurnInfo entries.
 * GetLevelHash turns a replay into JSON. In playback, LoadLevel parses that JSON and checks the
 * checksum against the level file. Play then restores the seed and start bonuses, subscribes to
 * game events and loads the game scene, and every start or turn-finish event schedules NextTurn to
 * feed the next stored action in. Recording and playback refuse to run at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using Converter = System.Converter<object, MatchGame.ReplayManager.TurnInfo>;

namespace MatchGame
{
    public class ReplayManager : MonoSingleton<ReplayManager>
    {
        public bool IsRecording { get; private set; }

        /// <summary>
        /// The replay being worked on. OnLevelLoad sets it while recording, and LoadLevel sets it
        /// for playback.
        /// </summary>
        private Replay replay;
        /// <summary>
        /// Holds one Replay for each level loaded since StartRecord. StopRecord discards it, and
        /// after that GetLevelHash returns null.
        /// </summary>
        private List<Replay> replaysList;

        /// <summary>
        /// Set only by LoadLevel from the checksum comparison. Play throws while it is false.
        /// Nothing here resets it, so a loaded replay can be played more than once.
        /// </summary>
        private bool readyToPlay;
        private string levelPath;
        private Action onLevelStart, onTurnFinish, onLevelComplete, onLevelFinish, onLevelInit;
        private float turnDelay;
        /// <summary>
        /// Index into replay.turns of the next action to play. Play sets it back to 0.
        /// </summary>
        private short turnCount = 0;

        /// <summary>
        /// Throws during playback. A second call while already recording returns early; without
        /// that check the handlers would be added to the events twice and every action would be
        /// stored twice.
        /// </summary>
        public void StartRecord()
        {
            if (IsPlaying == true)
            {
                throw new Exception("Now Replay is Playing");
            }
            if (IsRecording == true)
            {
                return;
            }

            replaysList = new List<Replay>();
            TestAdapter.OnLevelLoadAction += OnLevelLoad;
            TestAdapter.OnTurnStartAction += OnTurnStartAction;
            TestAdapter.OnActivateStartBonusAction += OnActivateStartBonusAction;
            TestAdapter.OnBombActiviateAction += OnBombActiviateAction;
            TestAdapter.OnBuyTurnsAction += OnBuyTurnsAction;
            TestAdapter.OnActivateAdditionalStepsBonusAction += OnActivateAdditionalStepsBonusAction;
            IsRecording = true;
        }

        /// <summary>
        /// Drops every recorded replay but leaves the replay field as it is, so GetLevelName still
        /// reports the last level. Removing handlers that were never added does nothing, so calling
        /// this without StartRecord is harmless.
        /// </summary>
        public void StopRecord()
        {
            if (replaysList != null)
            {
                replaysList.Clear();
                replaysList = null;
            }
            TestAdapter.OnLevelLoadAction -= OnLevelLoad;
            TestAdapter.OnTurnStartAction -= OnTurnStartAction;
            TestAdapter.OnActivateStartBonusAction -= OnActivateStartBonusAction;
            TestAdapter.OnBombActiviateAction -= OnBombActiviateAction;
            TestAdapter.OnBuyTurnsAction -= OnBuyTurnsAction;
            TestAdapter.OnActivateAdditionalStepsBonusAction -= OnActivateAdditionalStepsBonusAction;
            IsRecording = false;
        }

        /// <summary>
        /// Takes Rand.Logic.seed at the moment the level loads, so playback can restore the same
        /// random sequence. Each load adds a new entry, so loading a level twice gives two replays
        /// with the same name.
        /// </summary>
        private void OnLevelLoad(string level)
        {
            replay = new Replay();
            
            replay.seed = Rand.Logic.seed;
            replay.SetLevel(level);
            replaysList.Add(replay);
        }

        /// <summary>
        /// Only an array of exactly three flags is stored, because Play reads indices 0 to 2. Any
        /// other length leaves the earlier value in place.
        /// </summary>
        private void OnActivateStartBonusAction(bool[] bonuses)
        {
            if (bonuses == null || bonuses.Length != 3)
            {
                return;
            }
            replay.startBonuses = bonuses;
        }

        /// <summary>
        /// A null target cell marks a double click on the first cell rather than a swap.
        /// </summary>
        private void OnTurnStartAction(CellView from, CellView to)
        {
            if (to != null)
            {
                replay.AddTurn(from, to);
            }
            else
            {
                replay.AddDoubleClickCell(from);
            }
        }

        private void OnBombActiviateAction(CellView cell)
        {
            replay.AddBombActiviate(cell);
        }

        private void OnBuyTurnsAction(int turns)
        {
            replay.AddAdditionalTurns(turns);
        }

        private void OnActivateAdditionalStepsBonusAction(bool firstBonusActive, bool secondBonusActive)
        {
            replay.AddAdditionalBonus(firstBonusActive, secondBonusActive);
        }

        /// <summary>
        /// With no name, returns the last replay recorded. With a name, returns the first replay
        /// whose level matches, and that name is the file name without its extension, as SetLevel
        /// stores it. Returns null when nothing was recorded or no replay matches.
        /// </summary>
        public string GetLevelHash(string level = null)
        {
            if (replaysList == null || replaysList.Count == 0)
            {
                return null;
            }

            if (level == null)
            {
                return replaysList[replaysList.Count -1].GetHash();
            }

            for (int i = 0; i < replaysList.Count; i++)
            {
                if (replaysList[i].level == level)
                {
                    return replaysList[i].GetHash();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string if no replay has been created or loaded.
        /// </summary>
        public string GetLevelName()
        {
            if (replay != null)
            {
                return replay.level;
            }
            return string.Empty;
        }

        /// <summary>
        /// Marked Serializable so JsonUtility writes it inside a Replay. Which fields matter
        /// depends on type: row1 and column1 for Swap, DoubleClick and BombActiviate; row2 and
        /// column2 only for Swap; turns for AddTurns; bonus1 and bonus2 for AddAdditionalBonus.
        /// Unused fields stay 0 or false.
        /// </summary>
        [Serializable]
        public class TurnInfo
        {
            public TurnType type;

            public int row1;
            public int column1;

            public int row2;
            public int column2;

            public int turns;

            public bool bonus1;
            public bool bonus2;

            public TurnInfo(TurnType turnType)
            {
                type = turnType;
            }

            /// <summary>
            /// Stores board coordinates from the cell models rather than the views; at playback
            /// NextTurn looks the views up again with GetCellView.
            /// </summary>
            public static TurnInfo TurnSwap(CellView from, CellView to)
            {
                return new TurnInfo(TurnType.Swap)
                {
                    row1 = from.CellModel.m_row,
                    column1 = from.CellModel.m_column,

                    row2 = to.CellModel.m_row,
                    column2 = to.CellModel.m_column
                };
            }

            public static TurnInfo TurnDoubleClick(CellView cell)
            {
                return new TurnInfo (TurnType.DoubleClick)
                {
                    row1 = cell.CellModel.m_row,
                    column1 = cell.CellModel.m_column
                };
            }

            public static TurnInfo TurnBombActiviate(CellView cell)
            {
                return new TurnInfo(TurnType.BombActiviate)
                {
                    row1 = cell.CellModel.m_row,
                    column1 = cell.CellModel.m_column
                };
            }

            public static TurnInfo TurnAddTurns(int additionalTurns)
            {
                return new TurnInfo(TurnType.AddTurns)
                {
                    turns = additionalTurns
                };
            }

            public static TurnInfo TurnAddAdditionalBonus(bool firstBonus, bool secondBonus)
            {
                return new TurnInfo(TurnType.AddAdditionalBonus)
                {
                    bonus1 = firstBonus,
                    bonus2 = secondBonus
                };
            }
        }

        /// <summary>
        /// JsonUtility writes these values as numbers, so renumbering them would make stored
        /// replays run the wrong kind of action.
        /// </summary>
        public enum TurnType
        {
            None = 0,
            Swap = 1,
            DoubleClick = 2,
            BombActiviate = 3,
            AddTurns = 4,
            AddAdditionalBonus = 5
        }

        /// <summary>
        /// Only the public fields reach the JSON: seed, checksum, level, turns and startBonuses.
        /// The private turnsArray is left out, so a replay read back from JSON carries its actions
        /// only in turns.
        /// </summary>
        public class Replay
        {
            public int seed;

            public string checksum;

            public string level;

            public TurnInfo[] turns;

            public bool[] startBonuses;

            private System.Collections.ArrayList turnsArray;

            /// <summary>
            /// Clear leaves seed at -1 and checksum and level empty until OnLevelLoad fills them
            /// in.
            /// </summary>
            public Replay()
            {
                turnsArray = new System.Collections.ArrayList();
                Clear();
            }

            /// <summary>
            /// The level name drops folder and extension, so "Levels/level_12.txt" becomes
            /// "level_12", but the checksum is taken over the content at the full path.
            /// </summary>
            public void SetLevel(string path)
            {
                level = Path.GetFileNameWithoutExtension(path);
                checksum = GetFileChecksum(path, MD5.Create());
            }
            public void Clear()
            {
                turnsArray.Clear();
                seed = -1;
                checksum = string.Empty;
                level = string.Empty;
            }

            /// <summary>
            /// Hashes the path as a file if it exists on disk; otherwise it loads the path from
            /// Resources as a TextAsset and hashes its bytes. MD5 gives 16 bytes, which come out as
            /// a 24-character Base64 string. Returns null only when no algorithm is given.
            /// </summary>
            private string GetFileChecksum(string filePath, HashAlgorithm algorithm)
            {
                if (algorithm == null)
                {
                    return null;
                }
                if (File.Exists(filePath))
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        return Convert.ToBase64String(algorithm.ComputeHash(stream));
                    }
                }
                else
                {
                    var resource = Resources.Load(filePath) as TextAsset;
                    return Convert.ToBase64String(algorithm.ComputeHash(resource.bytes));
                }
            }

            /// <summary>
            /// First copies the collected ArrayList into the serialized turns array, since
            /// turnsArray itself is not written. Then it returns the whole replay as JSON text, not
            /// a digest. Calling it again after more actions includes them.
            /// </summary>
            public string GetHash()
            {
                turns = Array.ConvertAll(turnsArray.ToArray(), new Converter((obj) => { return (TurnInfo)obj; }));
                string retString = JsonUtility.ToJson(this);
                return retString;
            }

            /// <summary>
            /// A missing cell throws ArgumentNullException with no parameter name.
            /// </summary>
            public void AddTurn(CellView from, CellView to)
            {
                if (from != null && to != null)
                {
                    TurnInfo t = TurnInfo.TurnSwap(from, to);
                    turnsArray.Add(t);
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }

            public void AddDoubleClickCell(CellView cell)
            {
                if (cell != null)
                {
                    TurnInfo t = TurnInfo.TurnDoubleClick(cell);
                    turnsArray.Add(t);
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }

            public void AddBombActiviate(CellView cell)
            {
                if (cell != null)
                {
                    TurnInfo t = TurnInfo.TurnBombActiviate(cell);
                    turnsArray.Add(t);
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }

            public void AddAdditionalTurns(int additionalTurns)
            {
                TurnInfo t = TurnInfo.TurnAddTurns(additionalTurns);
                turnsArray.Add(t);
            }

            public void AddAdditionalBonus(bool firstBonus, bool secondBonus)
            {
                TurnInfo t = TurnInfo.TurnAddAdditionalBonus(firstBonus, secondBonus);
                turnsArray.Add(t);
            }

            /// <summary>
            /// Returns false when no checksum is stored. Otherwise it hashes the level at the given
            /// path the same way SetLevel did and compares the two strings, so any change to the
            /// level content blocks playback.
            /// </summary>
            public bool CompareLevel(string path)
            {
                if (string.IsNullOrEmpty(checksum))
                {
                    return false;
                }

                string hash = GetFileChecksum(path, MD5.Create());
                if (hash == checksum)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Replaces the current replay with the parsed one. levelPath is kept even when the
        /// checksums differ, but readyToPlay is then false and Play will refuse.
        /// </summary>
        public bool LoadLevel(string level, string json)
        {
            if (IsRecording == true)
            {
                throw new Exception("Now is recording");
            }

            if (string.IsNullOrEmpty(level) || string.IsNullOrEmpty(json))
            {
                return false;
            }

            replay = JsonUtility.FromJson<Replay>(json);

            if (replay == null)
            {
                return false;
            }

            readyToPlay = replay.CompareLevel(level);

            levelPath = level;
            return readyToPlay;
        }

        /// <summary>
        /// Order matters here: the seed and start bonuses are set before the scene loads, and the
        /// handlers are subscribed before it as well, so the scene's start and init events reach
        /// this object. The level path is saved under last_saved_level just before the scene load.
        /// </summary>
        public void Play(float turnDelay = 0, Action onLevelStart = null, Action onTurnFinish = null, Action onLevelComplete = null, 
            Action onLevelFinish = null, Action onLevelInit = null)
        {
            if (readyToPlay == false)
            {
                throw new Exception("Level not loaded");
            }
            if (IsRecording == true)
            {
                throw new Exception("Now is recording");
            }
            if (IsPlaying == true)
            {
                throw new Exception("Level is playing");
            }

            this.turnDelay = turnDelay;
            this.onLevelStart = onLevelStart;
            this.onTurnFinish = onTurnFinish;
            this.onLevelComplete = onLevelComplete;
            this.onLevelFinish = onLevelFinish;
            this.onLevelInit = onLevelInit;

            TestAdapter.OnStartGameAction += TestAdapter_OnStartGameAction;
            TestAdapter.OnTurnFinishAction += TestAdapter_OnTurnFinishAction;
            TestAdapter.OnLevelCompliteAction += TestAdapter_OnLevelCompliteAction;
            TestAdapter.OnLevelFinishAction += TestAdapter_OnLevelFinishAction;
            TestAdapter.OnLevelInitAction += TestAdapter_OnLevelInitAction;
            IsPlaying = true;

            turnCount = 0;

            Rand.Logic.seed = replay.seed;
            TestAdapter.SetupBonuses(replay.startBonuses[0], replay.startBonuses[1], replay.startBonuses[2]);

            PlayerPrefs.SetString("last_saved_level", levelPath);
            PlayerPrefs.Save();

            SceneManager.LoadScene("Assets/MatchGame/Scene/match3game.unity");
        }

        /// <summary>
        /// With a positive delay, waits that many seconds; otherwise waits only until the end of
        /// the frame. Either way the action runs later, outside the event handler that scheduled
        /// it.
        /// </summary>
        private IEnumerator Delay(float seconds, Action action)
        {
            if (seconds > 0)
            {
                yield return new WaitForSeconds(seconds);
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }

            if (action != null)
            {
                action();
            }
        }

        /// <summary>
        /// Yielding the nested call makes Unity run it as a nested coroutine, so this checks once
        /// per frame and ends in the first frame after IsPlaying turns false.
        /// </summary>
        public IEnumerator WaitReplay()
        {
            yield return new WaitForEndOfFrame();
            if (IsPlaying == false)
            {
                yield break;
            }
            yield return WaitReplay();
        }

        /// <summary>
        /// The first recorded action is scheduled as soon as the game reports that it started.
        /// </summary>
        private void TestAdapter_OnStartGameAction()
        {
            if (onLevelStart != null)
            {
                onLevelStart();
            }

            StartCoroutine(Delay(turnDelay, NextTurn));
        }

        /// <summary>
        /// Each finished turn schedules the next action, so actions play one at a time, paced by
        /// the game's own turn cycle plus turnDelay.
        /// </summary>
        private void TestAdapter_OnTurnFinishAction()
        {
            if (onTurnFinish != null)
            {
                onTurnFinish();
            }

            StartCoroutine(Delay(turnDelay, NextTurn));
        }

        private void TestAdapter_OnLevelCompliteAction()
        {
            if (onLevelComplete != null)
            {
                onLevelComplete();
            }
        }

        private void TestAdapter_OnLevelFinishAction()
        {
            if (onLevelFinish != null)
            {
                onLevelFinish();
            }
        }

        private void TestAdapter_OnLevelInitAction()
        {
            if (onLevelInit != null)
            {
                onLevelInit();
            }
        }

        /// <summary>
        /// Plays the action at turnCount and then moves the index on. For example, with 3 stored
        /// actions, calls at indices 0, 1 and 2 play them, and the fourth call sees Length 3 equal
        /// to turnCount 3 and ends the replay. The second cell is looked up for every type, but
        /// only Swap uses it.
        /// </summary>
        private void NextTurn()
        {
            GameFieldController gfc = GameControllerBase.GameFieldController;
            if (replay.turns.Length > turnCount)
            {
                var turn = replay.turns[turnCount];
                var cell = gfc.GetCellView(turn.row1, turn.column1);
                var cell2 = gfc.GetCellView(turn.row2, turn.column2);

                switch (turn.type)
                {
                    case TurnType.Swap:
                        MatchLogic.Instance.Turn(cell, cell2);
                        break;
                    case TurnType.DoubleClick:
                        MatchLogic.Instance.DoubleClickCell(cell);
                        break;
                    case TurnType.BombActiviate:
                        MatchLogic.Instance.BombActivate(cell);
                        break;
                    // Buying turns and choosing bonuses schedule the next action themselves here
                    // instead of waiting for a turn-finish event.
                    case TurnType.AddTurns:
                        GameControllerBase.Instance.BuyTurns(turn.turns);
                        StartCoroutine(Delay(turnDelay, NextTurn));
                        break;
                    case TurnType.AddAdditionalBonus:
                        MatchLogic.Instance.ActivateAdditionalStepsBonus(turn.bonus1, turn.bonus2, null);
                        StartCoroutine(Delay(turnDelay, NextTurn));
                        break;
                }
                turnCount++;
            }
            else
            {
                // Once the actions run out, turns left and finished targets start the magic-time
                // sequence; that path goes on to the start scene without StopReplay. Any other end
                // state stops the replay.
                if (GameControllerBase.Instance.TurnsLeftLogic > 0 && GameControllerBase.TargetController.IsTargetsCompleted())
                {
                    new MagicTimeLogic().Play(GameStatusController.LoadStartScene);
                }
                else
                {
                    StopReplay();
                }
            }
        }

        /// <summary>
        /// Clears the playing flag and callbacks and unsubscribes from the events, which ends
        /// WaitReplay. The replay and readyToPlay are kept, so Play can run the same replay again.
        /// </summary>
        public void StopReplay()
        {
            IsPlaying = false;
            onLevelStart = null;
            onTurnFinish = null;
            onLevelComplete = null;
            onLevelFinish = null;
            onLevelInit = null;

            TestAdapter.OnStartGameAction -= TestAdapter_OnStartGameAction;
            TestAdapter.OnTurnFinishAction -= TestAdapter_OnTurnFinishAction;
            TestAdapter.OnLevelCompliteAction -= TestAdapter_OnLevelCompliteAction;
            TestAdapter.OnLevelFinishAction -= TestAdapter_OnLevelFinishAction;
            TestAdapter.OnLevelInitAction -= TestAdapter_OnLevelInitAction;
        }
    }
}
