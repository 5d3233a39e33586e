/*
 * Runs one match-three level and its turn budget. OnEnable reads the static MatchParams that
 * InitFromTown stores, resets per-level state and initializes the sibling controllers reached
 * through the base-class static accessors; OnDisable clears them and the field objects again. The
 * turn budget is three counters (base turns, bonus turns, turns made) from which TurnsLeftLogic
 * and IsTurnFinish are derived, so SetupLevelTurns has to run before they are read. Update polls
 * every frame once the state leaves Inited: it ends turn-limited levels through EndLevel, locks
 * the field when turns run out, and sends the result once the targets are logically complete.
 * Results go out through SendLevelResult, where game currency is the score plus random super-cell
 * costs for unused turns.
 */
using System;
using System.Collections;
using Adapters;
using DG.Tweening;
using MatchGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace MatchGame
{
    public class GameController : GameControllerBase
    {
        /// <summary>
        /// Receives a turns-left count from the TurnLeftView setter, OnEnable, MakeTurn and
        /// DecTurnsTime.
        /// </summary>
        public Action<int> OnTurnAction;

        /// <summary>
        /// Inited makes Update return at once. Playing is set by StartGame (only for a valid
        /// level), BuyTurns and MakeTurn. FinishGame is set by Update after EndLevel returns true.
        /// </summary>
        public enum GameState
        {
            Inited,
            Playing,
            FinishGame
        }

        private GameState m_state;

        [NonSerialized] public string m_levelID;
        /// <summary>
        /// Set to a new Guid on each OnEnable, passed to every analytics event and set to null in
        /// FinishGame.
        /// </summary>
        [NonSerialized] public string m_levelSessinID;
        /// <summary>
        /// Displayed count, kept apart from TurnsLeftLogic. MakeTurn lowers it directly, without
        /// the setter.
        /// </summary>
        private int _turnLeftView;

        /// <summary>
        /// Replaced rather than changed in place, by SetupLevelTurns and BuyTurns.
        /// </summary>
        private SecureInt m_turns;

        //current turn value
        private SecureInt m_currentTurn;
        //bonus turns
        private SecureInt m_bonusTurn;

        private GameObjectsFactory.LevelSettingsDescription.LevelType m_type;

        public string LevelName { get; private set; }

        public bool IsLevelWin { get; private set; }

        public int StepsToCreateBonuses;

        public GameState State
        {
            get { return m_state; }
        }

        public int TurnsLeftLogic
        {
            // Clamped at zero. For example, 20 base turns plus 3 bonus turns with 25 made gives
            // max(0, -2) = 0.
            get { return Mathf.Max(0, m_turns.GetValue() + m_bonusTurn.GetValue() - m_currentTurn.GetValue()); }
        }

        public int TurnLeftView
        {
            get { return _turnLeftView; }
            set
            {
                _turnLeftView = value;
                if (OnTurnAction != null)
                {
                    OnTurnAction(_turnLeftView);
                }
            }
        }

        public int CurrentTurn
        {
            get { return m_currentTurn.GetValue(); }
        }

        public bool IsZeroTurn
        {
            get { return m_currentTurn.GetValue() == 0; }
        }

        public bool IsTurnFinish
        {
            // Exact equality: with 20 base and 3 bonus turns it is true only while exactly 23
            // turns have been made.
            get { return m_turns.GetValue() + m_bonusTurn.GetValue() == m_currentTurn.GetValue(); }
        }

        public int ReceivedGameCurrency
        {
            get
            {
                var GameCurrency = GetGameCurrencyCount();
                // GetGameCurrencyCount returns -1 when the tutorial does not count points; this
                // property turns that into 0.
                return GameCurrency > -1 ? GameCurrency : 0;
            }
        }


        public GameObjectsFactory.LevelSettingsDescription.LevelType Type
        {
            get { return m_type; }
        }



        public GameElementColor.Level BlueElementLevel
        {
            get { return m_BlueElementLevel; }
        }

        public GameElementColor.Level GreenElementLevel
        {
            get { return m_GreenElementLevel; }
        }

        public GameElementColor.Level RedElementLevel
        {
            get { return m_RedElementLevel; }
        }

        public GameElementColor.Level YellowElementLevel
        {
            get { return m_YellowElementLevel; }
        }

        public GameElementColor.Level BlackElementLevel
        {
            get { return m_BlackElementLevel; }
        }

        public GameElementColor.Level WhiteElementLevel
        {
            get { return m_WhiteElementLevel; }
        }

        public QuestType QuestType { get; private set; }

        public int LevelIndex { get; private set; }

        public int StarsCount { get; private set; }

        public string EventId { get; private set; }

        /// <summary>
        /// Reset to 0 in OnEnable. DecrementPlayerEnergy raises it at most once per session, and
        /// OnApplicationQuit sets it to 1 after any turn. It is sent with the level result.
        /// </summary>
        public int UsedLives { get; private set; }

        private GameElementColor.Level m_BlueElementLevel;
        private GameElementColor.Level m_GreenElementLevel;
        private GameElementColor.Level m_RedElementLevel;
        private GameElementColor.Level m_YellowElementLevel;
        private GameElementColor.Level m_BlackElementLevel;
        private GameElementColor.Level m_WhiteElementLevel;

        private Coroutine m_timerCoroutine;
        private bool m_isPaused;
        /// <summary>
        /// Set by Update once the result has been sent. Update and OnApplicationQuit check it;
        /// OnBackToTownClick does not.
        /// </summary>
        private bool isSendResult;
        /// <summary>
        /// Makes DecrementPlayerEnergy count at most one life per session.
        /// </summary>
        private bool m_DecrementedLifeForLostGame;
        
        private GameObject m_gameField;

        /// <summary>
        /// Static, so it keeps the values written by InitFromTown until this controller's OnEnable
        /// reads them.
        /// </summary>
        public static LoadMatch3Game MatchParams;
        
        public static void InitFromTown(LoadMatch3Game p)
        {
            MatchParams = p;
        }
        
        private void OnEnable()
        {
            Debug.Log("Match3:GameController:OnEnable");
            // Each enable starts a new session id, so the analytics events of one attempt share
            // it.
            m_levelSessinID = Guid.NewGuid().ToString();
            m_gameField = GameObject.Find("GameField");
            UsedLives = 0;

            LevelName = MatchParams.LevelPath;
            StarsCount = MatchParams.Stars;
            EventId = MatchParams.EventId;
            m_BlueElementLevel = (GameElementColor.Level) MatchParams.m_BlueElementLevel;
            m_GreenElementLevel = (GameElementColor.Level) MatchParams.m_GreenElementLevel;
            m_RedElementLevel = (GameElementColor.Level) MatchParams.m_RedElementLevel;
            m_YellowElementLevel = (GameElementColor.Level) MatchParams.m_YellowElementLevel;
            m_BlackElementLevel = (GameElementColor.Level) MatchParams.m_BlackElementLevel;
            m_WhiteElementLevel = (GameElementColor.Level) MatchParams.m_WhiteElementLevel;
            QuestType = MatchParams.QuestType;
            LevelIndex = MatchParams.LevelIndex;

            MatchHelperController.Pause(true);

            m_state = GameState.Inited;

            Matcher.Init();
            GameFieldController.LoadLevel(LevelName);
            BordersController.CreateBorders(BordersController.CellType.GameCell);
            SwapElementsController.SelectedCell = null;
            RandomColorsController.Init();
            TutorialController.InitActiveBonuses();
            ScoreController.Init();
            IceController.Init();
            BlockerController.ChainController.Init();
            FenceController.Init();
            EffectsPool.Init();
            MusicEditor.Init();
            UiController.Instance.SetLevelNumber(MatchParams.Number);

            isSendResult = false;
            m_DecrementedLifeForLostGame = false;

            // Reports the count from the counters as they stand now; TurnLeftView is not touched.
            if (OnTurnAction != null)
            {
                OnTurnAction(TurnsLeftLogic);
            }

            IsLevelWin = false;

            SwapElementsController.Lock();
            LockController.UnLockGameField();

            TestAdapter.OnLevelInit();

            // StartScreen waits until the end of the first frame before initializing the
            // screenshot controller.
            StartCoroutine(StartScreen());
        }

        IEnumerator StartScreen()
        {
            yield return new WaitForEndOfFrame();
            ScreenShotController.Init();
        }

        public void StartGame()
        {
            // The state becomes Playing only when the level passes the validity check. The start
            // event is sent either way.
            if (RulesValidityAdapter.IsLevelValidity())
            {
                m_state = GameState.Playing;
            }

            AnalyticsAdapter.SendStartEvent(m_levelID, TargetController.Targets, m_turns.GetValue(),
                m_levelSessinID, SaveDataAtapter.GetGameLife(), IntroductoryBonusesController.GetActivateBonusesForAnalytic(), GameFieldController.Stats.StatsDestroy);
        }

        private void OnDisable()
        {
            Debug.Log("Match3:GameController:OnDisable");
            // Back to Inited, so Update does nothing while the controllers are being cleared.
            m_state = GameState.Inited;
            SwapElementsController.Unlock();
            SelectElementController.Deselect();
            TaskManager.ForceClean();
            GameFieldController.ClearLevel();
            GeneratorController.Clear();
            BonusController.Clear();
            CatchersController.Clear();
            BlockerController.Clear();
            TargetController.Clear();
            PortalsController.Clear();
            SelectElementController.Clear();
            LampsController.Clear();
            RandomColorsController.Clear();
            TutorialController.Clear();
            BordersController.ClearBorders(BordersController.CellType.GameCell);
            StarBonusController.Clear();
            ScoreController.Clear();
            EffectsPool.Clear();
            MatchHelperController.Clear();
            GameObjectsFactory.Clear();
            SandController.Clear();
            BearsController.Clear();
            MatchLogic.Instance.Clear();
            Matcher.Clear();
            SuperElementBaseView.ClearDeletedSuperCellsList();
            FenceController.ForceClear();
            CrowdController.Clear();
            ScreenShotController.Clear();
            SuperElementBaseView.CLear();
            DialogAdapter.ClearWindowData();
            ClearScene();
        }

        /// <summary>
        /// Destroys the grandchildren of GameField and keeps its direct children. Object.Destroy is
        /// deferred to the end of the frame, so the count logged after the inner loop is still the
        /// count before destruction.
        /// </summary>
        private void ClearScene()
        {
            if (m_gameField != null)
            {
                for (int i = 0; i < m_gameField.transform.childCount; i++)
                {
                    var child = m_gameField.transform.GetChild(i).transform.gameObject;
                    for (int j = 0; j < child.transform.childCount; j++)
                    {
                        Object.Destroy(child.transform.GetChild(j).gameObject);
                    }

                    Debug.Log(string.Format("У объекта {0}, удаленно подобъектов - {1}",child.name, child.transform.childCount));
                }
            }
            else
            {
                Debug.LogError("Game Fild dot'n find");
            }
        }

        /// <summary>
        /// Starts a turn-limited level. For example, turns = 25 sets base 25, made 0, bonus 0, and
        /// the view to 25.
        /// </summary>
        public void SetupLevelTurns(int turns)
        {
            m_type = GameObjectsFactory.LevelSettingsDescription.LevelType.TurnsLimit;
            m_turns = new SecureInt(turns);
            m_currentTurn = new SecureInt(0);
            m_bonusTurn = new SecureInt(0);
            TurnLeftView = TurnsLeftLogic;
        }

        /// <summary>
        /// Adds to the base turns. For example, 20 base plus 3 bonus with 23 made, buying 5, gives
        /// 5 left. Setting Playing lets Update run EndLevel again after a FinishGame state.
        /// </summary>
        public void BuyTurns(int buyTurns)
        {
            m_type = GameObjectsFactory.LevelSettingsDescription.LevelType.TurnsLimit;
            m_turns = new SecureInt(m_turns.GetValue() + buyTurns);
            m_state = GameState.Playing;
            TurnLeftView = TurnsLeftLogic;
            TestAdapter.OnBuyTurns(buyTurns);
        }



        #region WolfTest

        public bool IsEnergyOver
        {
            get { return SaveDataAtapter.GetGameLife() <= 0; }
        }

        public bool IsLastEnergy
        {
            get { return SaveDataAtapter.GetGameLife() <= 1; }
        }

        /// <summary>
        /// Only counts a used life for the result; no saved life value changes here. The flag is
        /// set only when the count rises, so an early return leaves a later call free to count.
        /// </summary>
        public void DecrementPlayerEnergy()
        {
            if (!m_DecrementedLifeForLostGame)
            {
                if (IsEnergyOver)
                {
                    return;
                }

                if (Tutorial.IsTutorialActive(Tutorial.Type.FirstQuest))
                {
                    return;
                }

                UsedLives++;
                m_DecrementedLifeForLostGame = true;
            }
        }


        public void MakeTurn()
        {
            m_state = GameState.Playing;

            // On the first turn, the bonus settings are saved and ChangeGameLife(1) runs before
            // the counter moves past zero.
            if (IsZeroTurn)
            {
                IntroductoryBonusesController.SaveBonusSettings();
                SaveDataAtapter.ChangeGameLife(1);
            }

            m_currentTurn++;
            _turnLeftView = _turnLeftView - 1;
            // The callback gets TurnsLeftLogic, not the view value lowered just above.
            if (OnTurnAction != null) OnTurnAction(TurnsLeftLogic);
        }

        // дает бонусные ходы
        public void AddBonusLogicTurn(int newValue)
        {
            // Raises TurnsLeftLogic but leaves TurnLeftView unchanged.
            m_bonusTurn = new SecureInt(m_bonusTurn.GetValue() + newValue);
        }

        #endregion

        /// <summary>
        /// Returns true when the level has ended and a dialog was shown. Levels that are not
        /// turn-limited always return false. The loss branch needs turns exactly used up with
        /// targets open; the win branch needs only completed targets, even with turns left.
        /// </summary>
        private bool EndLevel()
        {
            if (m_type != GameObjectsFactory.LevelSettingsDescription.LevelType.TurnsLimit)
                return false;

            if (IsTurnFinish && !TargetController.IsTargetsCompleted())
            {
                IsLevelWin = false;

                Match3PlayerAdapter.OffSettingWindow();
                LockController.UnLockGameField();
                // In tester mode the dialog's callback loads the start scene instead of reloading
                // the match scene.
                if (Common.IsInGameState(Common.GameMode.TesterMode))
                {
                    DialogAdapter.ShowWinGameDialog("oops","you lose",GameStatusController.LoadStartScene);
                }
                else
                {
                    DialogAdapter.ShowLoseGameDialog("oops", "you lose", GameStatusController.ReloadMatch3GameScene);
                }
                
                SoundsAdapter.PlaySound("DefeatInM3");
                AnalyticsAdapter.SendFailEvent(m_levelID,TargetController.Targets, m_currentTurn.GetValue(),
                    m_levelSessinID, SaveDataAtapter.GetGameLife(), GameFieldController.Stats.StatsDestroy);

                return true;
            }

            if (TargetController.IsTargetsCompleted())
            {
                IsLevelWin = true;

                Match3PlayerAdapter.OffSettingWindow();
                LockController.UnLockGameField();
                DialogAdapter.ShowWinGameDialog("good boy","you win", MatchLogic.Instance.FinishGame);
                SoundsAdapter.PlaySound("VictoryInM3");

                int QuestStars = 0;
                // This local hides the StarsCount property and takes MatchParams.Stars directly.
                int StarsCount = 0;
                QuestStars = Game.State.player.QuestStars.Val;
                StarsCount = MatchParams.Stars;

                AnalyticsAdapter.SendCompleteEvent(m_levelID,
                    TargetController.Targets, 
                    m_currentTurn.GetValue(), 
                    m_levelSessinID, 
                    GetGameCurrencyCount(), 
                    GameFieldController.Stats.StatsDestroy,
                    QuestStars, 
                    StarsCount);

                return true;
            }

            return false;
        }

        #region Temporary Coins Logic

        /// <summary>
        /// -1 means points are not counted. The value from unused turns is added only while
        /// MatchLogic is active; otherwise it is the score alone.
        /// </summary>
        private int GetGameCurrencyCount()
        {
            if (!TutorialController.IsCalculatePoints())
                return -1;

            if (!MatchLogic.Instance.IsActive)
                return ScoreController.Points;

            return ScoreController.Points + ConvertTurnsToGameCurrency();
        }

        public void ForceWinMatchGame()
        {
            TargetController.ForceCompleteTargets();
            // Setting turns made to base plus bonus makes IsTurnFinish true and TurnsLeftLogic 0.
            // With the targets forced complete, the next EndLevel call takes the win branch.
            m_currentTurn = new SecureInt(m_turns.GetValue() + m_bonusTurn.GetValue());
        }

        public void BackToLevelEditor()
        {
            SceneManager.LoadScene("match3editor");
        }

        #endregion

        #region Game Logic

        /// <summary>
        /// Three separate checks run in this order every frame, and more than one can fire in the
        /// same frame.
        /// </summary>
        private void Update()
        {
            if (m_state == GameState.Inited)
                return;

            // EndLevel runs only once match logic is idle and the target visuals are updated, so
            // its dialogs show after the board settles.
            if (m_state == GameState.Playing &&
                !MatchLogic.Instance.IsActive &&
                TargetController.AreVisualStatesUpdated() &&
                EndLevel())
            {
                m_state = GameState.FinishGame;
                SwapElementsController.Lock();
            }

            // Turns are used up but no ending has been shown yet: input stops while EndLevel waits
            // for its conditions.
            if (IsTurnFinish && !MatchLogic.Instance.IsActive && State != GameState.FinishGame)
            {
                LockController.LockGameField();
                Match3PlayerAdapter.OffSettingWindow();
            }

            // Checks the logical target state, which can be ahead of the visuals EndLevel waits
            // for. The pause is applied every frame, but the result block runs once because of
            // isSendResult. Its ChangeGameLife(-1) is the counterpart of the ChangeGameLife(1) in
            // MakeTurn.
            if (TargetController.IsLogicStatesTargetsCompleted())
            {
                MatchHelperController.Pause(true);
                if (!isSendResult)
                {
                    DialogAdapter.HideAllWindows();
                    LockController.LockGameField();
                    Match3PlayerAdapter.OffSettingWindow();
                    IntroductoryBonusesController.SaveBonusSettings();
                    IsLevelWin = true;
                    SendLevelResult();
                    isSendResult = true;
                    SaveDataAtapter.ChangeGameLife(-1);
                }
            }
        }


        /// <summary>
        /// Takes a boxed int and only reports a reduced count; no counter changes. For example, 5
        /// left with dec = 2 reports 3. A value that is not a boxed int throws
        /// InvalidCastException.
        /// </summary>
        public void DecTurnsTime(object dec)
        {
            int dc = (int)dec;

            int newValue = TurnsLeftLogic - dc;

            if (OnTurnAction != null) OnTurnAction(newValue);
        }

        #endregion

        #region Public Methods

        public void OnBackToTownClick()
        {
            LockController.LockGameField();
            // Sent without checking isSendResult, so a result Update already sent goes out again.
            SendLevelResult();
            Tutorial.Trigger(Tutorial.Signal.PuzzleQuit);
            Game.Main.Instance.synchronizer.SwitchToTown();

            Match3ResultAdapter.ExitFromMatch();
            Match3ResultAdapter.ClearData();
        }

        /// <summary>
        /// Converts each unused turn into the cost of one random super-cell type; the -1 for an
        /// unknown type is skipped. For example, 2 turns drawing FireRing and SphereOfFire give 3 +
        /// 6 = 9. The result varies from call to call.
        /// </summary>
        private static int ConvertTurnsToGameCurrency()
        {
            var turnsLeft = Instance.TurnsLeftLogic;
            if (turnsLeft <= 0) return 0;

            var gameCurrency = 0;

            for (int i = 0; i < turnsLeft; i++)
            {
                var superCellIndex = Rand.Logic.Next(0, GameConfig.SuperCellsTypes.Length);
                GameElementSuper.SuperElementType superCellType = GameConfig.SuperCellsTypes[superCellIndex];

                var superCellCost = GetSuperCellCost(superCellType);
                if (superCellCost > 0)
                    gameCurrency += superCellCost;
            }

            return gameCurrency;
        }

        /// <summary>
        /// Fixed costs: big lightning 3, small lightning 2, fire ring 3, fire spark 4, sphere of
        /// fire 6. Any other type logs an error and returns -1.
        /// </summary>
        public static int GetSuperCellCost(GameElementSuper.SuperElementType superCellType)
        {
            if (superCellType == GameElementSuper.SuperElementType.BigLightning_h ||
                superCellType == GameElementSuper.SuperElementType.BigLightning_v)
                return 3;

            if (superCellType == GameElementSuper.SuperElementType.SmallLightning_h ||
                superCellType == GameElementSuper.SuperElementType.SmallLightning_v)
                return 2;

            if (superCellType == GameElementSuper.SuperElementType.FireRing)
                return 3;

            if (superCellType == GameElementSuper.SuperElementType.FireSpark)
                return 4;

            if (superCellType == GameElementSuper.SuperElementType.SphereOfFire)
                return 6;

            Debug.LogError("unknown type of super chips");
            return -1;
        }
        
        public void SendLevelResult()
        {
            // Result is 1 for a win and 0 otherwise. StarCount is the StarsCount property set from
            // MatchParams.
            Match3ResultAdapter.SendLevelResult(new LevelResult
            {
                LevelId = LevelName,
                Result = IsLevelWin ? 1 : 0,
                GameCurrencyCount = ReceivedGameCurrency,
                StarCount = StarsCount
            },QuestType, UsedLives, EventId);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Acts only when the pause state changes. On pausing it stops the timer coroutine if
            // one is held.
            if (m_isPaused == pauseStatus)
            {
                return;
            }

            m_isPaused = pauseStatus;

            if (!m_isPaused)
            {
                return;
            }

            if (m_timerCoroutine == null)
            {
                return;
            }

            StopCoroutine(m_timerCoroutine);
            m_timerCoroutine = null;
        }

        public void OnApplicationQuit()
        {
            Common.ClearGameStatus();

            // Any turn made counts as one used life, set before the result is sent so it is
            // included.
            if (!IsZeroTurn)
            {
                UsedLives = 1;
            }

            if (!isSendResult)
            {
                // SendLevelResult does not set isSendResult, so the check below still sees the
                // value from before this call.
                SendLevelResult();
            }

            if (!IsZeroTurn && !isSendResult)
            {
                DecrementPlayerEnergy();
            }
        }

        public void OnSettingsButtonClick()
        {
            Match3PlayerAdapter.OnSettingsButtonClick();
        }

        public void FinishGame()
        {
            // The final dialog's callback is OnBackToTownClick. The session id is cleared only
            // after the finish event uses it.
            LockController.UnLockGameField();
            
            DialogAdapter.ShowFinalDialog("congrats", "all targets are complete", OnBackToTownClick);

            AnalyticsAdapter.SendFinishLevelEvent(m_levelID,TargetController.Targets, 
                m_currentTurn.GetValue(), m_levelSessinID, 
                GetGameCurrencyCount(), 
                GameFieldController.Stats.StatsDestroy, 
                EventId);

            m_levelSessinID = null;
        }


        public static bool IsActiceMatchGame()
        {
            // True only when the singleton resolves and its own GameObject is active, whatever the
            // state of its parents.
            return Instance != null && Instance.gameObject.activeSelf;
        }
        #endregion
    }
}
