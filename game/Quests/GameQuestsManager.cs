/*
 * Tracks the player through a configured chain of puzzles, where each puzzle holds quests and each
 * quest holds match-3 levels. Progress is kept in a Hashtable that SaveUsed writes back to
 * State.current.UsedQuests. In that table, '__state' holds the puzzle state, '__current' the
 * active puzzle's progress table and '__future' levels played ahead of their puzzle. LoadUsed
 * restores it all once. Update then runs on each town pass. It consumes the last match-3 result,
 * picks a puzzle and quest, asks listeners for approval through the events, and resumes rewarding.
 * The puzzle runs NotFullfilled, NeedApprove, Started, NeedDigging, DiggedAndRewarded, ReadComics
 * or CompletedWithNoComics, then back to NotFullfilled. The quest runs WaitingDialog, Started,
 * Completed, Rewarding, Rewarded, FinalDialog, Finished.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Map;
using Game.Cutscenes;
using MatchGame;
using UnityEngine;

namespace Quests
{
    /// <summary>
    /// Holds a progress cursor made of one current puzzle copy, one current quest within it and the
    /// level being played. The puzzle state and the quest's own State together decide which step
    /// Update takes next.
    /// </summary>
    public class GameQuestsManager
    {
        /// <summary>
        /// Puzzle definitions read from cache. They are replaced on Reset and reloaded whenever the
        /// resource files are copied over the cache by FindPuzzle or LoadUsed.
        /// </summary>
        private GameQuestsConfig m_config;
        /// <summary>
        /// Root persisted table. Each finished puzzle's ID is a key here, next to the reserved
        /// '__state', '__current' and '__future' entries and the '__finisher' table that
        /// GetQuestCompleteTotalCount reads.
        /// </summary>
        Hashtable m_htUsed = new Hashtable();
        private QuestObjectsController m_QuestObjectsController;
        /// <summary>
        /// Progress of the current puzzle. '__puzzle' holds its ID, '__quest' and '__qstate' hold
        /// the accepted quest and its state, and each recorded level or quest ID maps to "1". It is
        /// null while no puzzle is active.
        /// </summary>
        private Hashtable m_curPuzzleHash = null;
        /// <summary>
        /// Levels finished while they belonged to a puzzle that was not yet current.
        /// FillPuzzleWithFutureCompletedLevels moves them into a puzzle's progress once it becomes
        /// current.
        /// </summary>
        private Hashtable m_FutureCompletedLevels = new Hashtable();
        /// <summary>
        /// A Copy of the config entry, and the puzzle whose levels get completed. Null means none
        /// has been chosen yet or none is left, which is what IsMainGameComplete reports.
        /// </summary>
        private Puzzle m_currentPuzzle = null;

        private PuzzleQuest m_currentQuest = null;
        private QuestLevel m_currentLevel = null;

        /// <summary>
        /// Stays NeedApprove only until LoadUsed restores the saved state. SaveUsed writes
        /// NeedApprove as 0, so that state is not saved under its own value.
        /// </summary>
        private PuzzleState m_currentState = PuzzleState.NeedApprove;

        private PuzzleQuest m_lastCompletedQuest = null;
        public PuzzleQuest LastCompletedQuest
        {
            get { return m_lastCompletedQuest; }
            set { if (value == null)
                    m_lastCompletedQuest = value;
            }
        }

        //Для удобства:
        /// <summary>
        /// Метод, позволяющий установить состояние м3 в любой момент
        /// </summary>
        public Match3State M3State
        {
            get { return m_m3state; }
            set { m_m3state = value; }
        }

        //для HUD
        private bool m_isMapLoaded = false;

        /// <summary>
        /// Update does nothing until both this and IsHUDLoaded are true. StartMatch3 and
        /// ReInitQuest clear both flags, so the next town load has to set them again.
        /// </summary>
        public bool IsMapLoaded
        {
            get { return m_isMapLoaded; }
            set { m_isMapLoaded = value; }

        }
        private bool m_isHUDLoad = false;

        public bool IsHUDLoaded
        {
            get { return m_isHUDLoad; }
            set { m_isHUDLoad = value; }

        }
        /// <summary>
        /// Guards the final block of Update so its on-load actions run once, until something sets
        /// this flag back to false.
        /// </summary>
        private bool m_AreSingleOnLoadActionsExecuted = false;

        public bool AreSingleOnLoadActionsExecuted
        {
            get { return m_AreSingleOnLoadActionsExecuted; }
            set { m_AreSingleOnLoadActionsExecuted = value; }
        }

        /// <summary>
        /// True while WaitForTransitionsEndAndShowWindow is holding its window back until the scene
        /// transitions finish.
        /// </summary>
        private bool m_IsAnyWindowWaitingAfterM3 = false;

        public bool IsAnyWindowWaitingAfterM3
        {
            get { return m_IsAnyWindowWaitingAfterM3; }
            set { m_IsAnyWindowWaitingAfterM3 = value; }
        }

        /// <summary>
        /// StartGame or Match3Finished makes the next Update read the stored match-3 result. Update
        /// then moves this to InTown, so each result is read only once.
        /// </summary>
        private Match3State m_m3state;

        /// <summary>
        /// Set when FindNewPuzzle finds nothing. It stops Update from searching for puzzles again,
        /// and StopFinisherAndStartNewPuzzle clears it.
        /// </summary>
        private bool m_IsMainGameCompleteNew = false;

        public GameQuestsConfig Config
        {
            get { return m_config; }
        }

        public Puzzle CurrentPuzzle
        {
            get { return m_currentPuzzle; }
        }

        /// <summary>
        /// Reading this with no quest while a puzzle is active runs a full Update, which may pick a
        /// quest, fire callbacks and save. If Update returns early because the map or HUD isn't
        /// loaded, the result stays null.
        /// </summary>
        public PuzzleQuest CurrentQuest
        {
            get { if (m_currentQuest == null && !IsMainGameComplete) { 
                    Update();
                } return m_currentQuest; }
        }
        /// <summary>
        /// StartLevel sets this value and CompleteLevel reads its ID, so it must be non-null before
        /// CompleteLevel runs.
        /// </summary>
        public QuestLevel CurrentLevel
        {
            get { return m_currentLevel; }
            set { m_currentLevel = value; }
        }
        public PuzzleState CurrentState
        {
            get { return m_currentState; }
        }

        /// <summary>
        /// Returns the last puzzle in config order, whatever the progress. GetMaxQuestPieces and
        /// GetCompleteQuestPieces fall back to it when no puzzle is current. An empty Puzzles list
        /// would give index -1.
        /// </summary>
        public Puzzle LastCompletedPuzzle
        {
            get
            {
                return m_config.Puzzles[m_config.Puzzles.Count - 1];
            }
        }
        /// <summary>
        /// True whenever there is no current puzzle, including the stretch before LoadUsed or
        /// FindPuzzle has chosen one.
        /// </summary>
        public bool IsMainGameComplete
        {
            get { return (m_currentPuzzle == null); }
        }

        /// <summary>
        /// Пуззл тот, который был еще не завершен. Параметр IsMainGameComplete момментально ставится в true при прохождении последнего m3 уровня
        /// </summary>
        public bool IsMainGameCompleteNew
        {
            get { return m_IsMainGameCompleteNew; }
        }

        /// <summary>
        /// True when FindFirstPossibleMatch3Level finds no level left to play in the current quest,
        /// the current puzzle or any later unfinished puzzle.
        /// </summary>
        public bool IsLevelsComplete
        {
            get { 
                return (FindFirstPossibleMatch3Level()==null);
            }
        }

        /// <summary>
        /// Fired with the quest and an optional continuation. Update and IsPuzzleReady pass
        /// ApproveQuest as that continuation when the quest waits for the player's approval; every
        /// other caller passes null.
        /// </summary>
        public event System.Action<PuzzleQuest, System.Action> QuestStateChangedCallback;

        /// <summary>
        /// The handler is handed a continuation and must call it. The continuation deducts the
        /// quest's stars, finishes the quest and lets CompleteQuest close it; until it runs, the
        /// quest stays in FinalDialog.
        /// </summary>
        public event System.Action<PuzzleQuest, System.Action> QuestRewardedCallback;

        /// <summary>
        /// Fired on each real puzzle state change and again on every Update that reads a match-3
        /// result, always with a null continuation.
        /// </summary>
        public event System.Action<PuzzleState, System.Action> PuzzleStateChangedCallback;
  
        /// <summary>
        /// Loads the config at construction. Saved progress is not read until GeneralLoad calls
        /// LoadUsed.
        /// </summary>
        public GameQuestsManager()
        {
            m_config = new GameQuestsConfig();
            m_config.LoadDataFromCache();
            
            m_QuestObjectsController = new QuestObjectsController(this);
        }

        /// <summary>
        /// Static and only ever set to true in this class, so the cache overwrite inside LoadUsed's
        /// config check happens at most once per process, even across Reset.
        /// </summary>
        static bool overwrite = false;
        /// <summary>
        /// Restores the saved quest progress first, then runs the quest objects controller's own
        /// load.
        /// </summary>
        public void GeneralLoad()
        {
            LoadUsed();
            m_QuestObjectsController.GeneralLoad();
        }

        public QuestObjectsController QuestObjectsController
        {
            get { return m_QuestObjectsController; }
        }
        /// <summary>
        /// Searches only unfinished puzzles and quests not yet recorded in the current progress. A
        /// level of an already recorded quest therefore yields null.
        /// </summary>
        public void StartLevel(string id)
        {
            m_currentLevel = GetLevelFromConfig(id);
        }

        /// <summary>
        /// Обработать результаты м3 и выдать награды
        /// </summary>
        /// <param name="levelResult"></param>
        public void HandleMatch3Result(Match3Result levelResult)
        {
            // Game event and finisher levels are routed to their own controllers. They never touch
            // puzzle progress, currency or stars here.
            if (levelResult.QuestType == QuestType.GameEvent)
            {
                Singleton<GameEventController>.Instance.NotifyFinishMatch3(levelResult);
                return;
            }

            if (levelResult.QuestType == QuestType.Finisher)
            {
                Singleton<GameFinisherController>.Instance.NotifyFinishMatch3(levelResult);

                return;
            }

            // With no current puzzle, the result is dropped, including its currency and stars.
            if (m_currentPuzzle == null)
                return;

            // When energy has run out after at least one entrance, a window is queued to appear
            // once the transitions back to town have finished.
            if (GameQuestsSingleton.m_MatchGameEntranceCounter > 0 && State.player.energyState.IsEnergyOver())
            {
                Singleton<Map.Map>.Instance.StartCoroutine( WaitForTransitionsEndAndShowWindow("RenvevoHealthInProgressWindow"));
            }

            // Each completed level adds its currency and stars, becomes the current level, and is
            // marked complete, either in the current puzzle or in the future list.
            foreach (LevelResult result in levelResult.CompletedGames)
            {
                State.current.GameCurrency += result.GameCurrencyCount;
                State.current.QuestStars += result.StarCount;
               
                //дополнительный кусочек кода для определения местонахождения в будущих уровнях
                StartLevel(result.LevelId);
                CompleteLevel();
            }

            // A quest that is done but still Started, which CompleteQuest leaves alone when the
            // puzzle state isn't Started, is caught below and moved straight into rewarding.
            CompleteQuest();

            if (m_currentQuest != null && m_currentQuest.State == QuestState.Started && m_currentQuest.IsDone )
            {
                ChangeCurrentQuestState(QuestState.Rewarding);
                ContinueRewarding(false);
            }
        }

        /// <summary>
        /// Locks touch input and marks a window as waiting. It then polls every 0.1 seconds until
        /// the case transition is Hidden and the clouds have stopped moving. Finally it unlocks
        /// input and shows the named window.
        /// </summary>
        IEnumerator WaitForTransitionsEndAndShowWindow(string windowName)
        {
            var caseTransition = Singleton<Main>.Instance.synchronizer.caseTransition;
            var cloudsTransition = Singleton<Main>.Instance.synchronizer.cloudsTransition;
            TouchLocker.Lock(-1);
            m_IsAnyWindowWaitingAfterM3 = true;
            while (caseTransition.State != CaseTransition.CaseState.Hidden ||
                cloudsTransition.AreMoving)
            {
                yield return new WaitForSeconds(0.1f);
            }

            m_IsAnyWindowWaitingAfterM3 = false;
            TouchLocker.Unlock();
            var fsm = DialogsManager.GetWindowFSMUnityUI(windowName);
            fsm.Show(0.43f);
        }

        /// <summary>
        /// Raises the quest stars to the current quest's finished-level count when they are lower;
        /// for example, 3 done levels and 1 star sets the stars to 3. It never lowers them, and it
        /// acts only while the puzzle is Started.
        /// </summary>
        void CheckUngivenStars()
        {
            if (CurrentState == PuzzleState.Started)
            {
                if (m_currentQuest != null)
                {
                    if (m_currentQuest.DoneLevelsCount > State.current.QuestStars.Val
                        && m_currentPuzzle != null)
                    {
                        State.current.QuestStars = new SafeInt(m_currentQuest.DoneLevelsCount);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fires the callback only on a real change. Setting the state it already holds just logs
        /// an error, so a caller that repeats a state gets no event.
        /// </summary>
        private void ChangeCurrentPuzzleState(PuzzleState newPuzzleState)
        {
            if (newPuzzleState != m_currentState)
            {
                m_currentState = newPuzzleState;
                if (PuzzleStateChangedCallback != null)
                {
                    PuzzleStateChangedCallback(m_currentState, null);
                }
            }
            else
            {
                Debug.LogError(string.Format("Tried to set state {0} to current quest again", m_currentState.ToString()));
            }
        }

        /// <summary>
        /// Same guard for the current quest's state. It requires a current quest to exist.
        /// </summary>
        private void ChangeCurrentQuestState(QuestState newQuestState)
        {
            if (newQuestState != m_currentQuest.State)
            {
                m_currentQuest.State = newQuestState;
                if (QuestStateChangedCallback != null)
                {
                    QuestStateChangedCallback(m_currentQuest, null);
                }
            }
            else
            {
                Debug.LogError(string.Format("Tried to set state {0} to current quest again", m_currentQuest.State.ToString()));
            }
        }

        /// <summary>
        /// Выполняется во время отработки окна круга поощерений
        /// </summary>
        public void OnPuzzleQuestRewarded()
        {
            ChangeCurrentQuestState(QuestState.Rewarded);
            CompleteQuest();
            ChangeCurrentQuestState(QuestState.FinalDialog);

            Analytics.CityEventCategory cityCategory = Analytics.CityEventCategory.Quest;
            System.Collections.Hashtable eventParams = new System.Collections.Hashtable();
            eventParams.Add(m_currentQuest.ID, "Сomplete");
            Analytics.SendCityAnalytic(cityCategory, eventParams);
            
            // With no subscriber, nothing below runs, and the quest stays in FinalDialog.
            if (QuestRewardedCallback != null)
            {
                float delay = 0f;
                
                Tween.Delay(delay, () => {
                    QuestRewardedCallback(m_currentQuest, () => {
                        // Takes back as many stars as the quest has levels, for example 5 for a
                        // five-level quest. The Finished state then lets CompleteQuest record the
                        // quest ID, reset the puzzle to NotFullfilled and clear the current quest.
                        State.current.QuestStars -= new SafeInt(m_currentQuest.Levels.Count);
                        ChangeCurrentQuestState(QuestState.Finished);
                        Tutorial.Trigger(Tutorial.Signal.QuestCompleted);
                        CompleteQuest();                        
                    });
                        }).Start();
            }
        }

        /// <summary>
        /// Обнулить квесты - для отладочного меню
        /// </summary>
        public void Reset()
        {
            m_htUsed.Clear();
            m_curPuzzleHash = null;
            ChangeCurrentPuzzleState(PuzzleState.NotFullfilled);

            m_config = new GameQuestsConfig();
            m_config.LoadDataFromCache();

            SaveUsed();
            m_m3state = Match3State.StartGame;
            m_isMapLoaded = false;
            m_isHUDLoad = false;
            m_QuestObjectsController.Clear();
        }

        /// <summary>
        /// переинициализация после перезагрузки m3
        /// </summary>
        public void ReInitQuest()
        {
            m_isMapLoaded = false;
            m_isHUDLoad = false; 
            m_m3state = Match3State.StartGame;
        }

        /// <summary>
        /// Загрузка данных об использованных вопросах
        /// </summary>
        private void LoadUsed()
        {
            bool error = false;
            // Every later read and write in this class goes to this table until SaveUsed hands it
            // back to State.
            m_htUsed = State.current.UsedQuests;
            // A missing '__state' means no valid save. Loading then starts at NotFullfilled and
            // saves at the end, so the key exists next time.
            if (m_htUsed.ContainsKey("__state"))
            {
                PuzzleState puzzleState = (PuzzleState)int.Parse(m_htUsed["__state"].ToString());
                ChangeCurrentPuzzleState(puzzleState);
            }
            else
            {
                ChangeCurrentPuzzleState(PuzzleState.NotFullfilled);
                error = true;
            }
            m_currentPuzzle = null;
            m_currentQuest = null;

            // A missing '__future' starts an empty list. A missing '__current' leaves no active
            // puzzle.
            m_FutureCompletedLevels = m_htUsed.Get("__future", new Hashtable());
            m_curPuzzleHash = m_htUsed.Get<System.Collections.Hashtable>("__current", null);

            // With no active puzzle, the cache is refreshed from resources before a new puzzle is
            // chosen.
            if (m_curPuzzleHash == null)
            {
                m_config.OverwritingFromResourcesToCache();
                m_config.LoadDataFromCache();
            }

            // No new puzzle is chosen while the finisher is running.
            if (m_curPuzzleHash == null && !State.player.Finisher.IsFinisherStarted)
            {
                FindPuzzle();
            }

            if (m_curPuzzleHash != null)
            {
                string key = m_curPuzzleHash["__puzzle"].ToString();
                
                //check file in resources for new changes
                foreach (KeyValuePair<string, string> kv in m_config.ConfigParams)
                {
                    // For the saved puzzle's ID, ConfigParams gives a paired value. The cache is
                    // rewritten from resources once per process in two cases: when the progress
                    // has neither that value as a key nor as '__quest', or when the puzzle is
                    // 'fin00'.
                    if (key.Equals(kv.Key))
                    {
                        //if cached file doesn't have new changes - overwrite 
                        if (!m_curPuzzleHash.ContainsKey(kv.Value) || m_curPuzzleHash["__puzzle"].Equals("fin00"))
                        {
                            if (!overwrite)
                            {
                                if (!m_curPuzzleHash.ContainsKey("__quest") || !m_curPuzzleHash["__quest"].Equals(kv.Value) || m_curPuzzleHash["__puzzle"].Equals("fin00"))
                                {
                                    //overwrite from resources to cache
                                    m_config.OverwritingFromResourcesToCache();
                                    m_config.LoadDataFromCache();
                                    overwrite = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Progress is applied to a copy of the config puzzle. An ID that is no longer in
                // the config drops the saved progress and a fresh puzzle is picked.
                Puzzle temp = m_config.GetPuzzleById(key);
                if (temp != null)
                    m_currentPuzzle = temp.Copy();
                
                if (m_currentPuzzle == null)
                {
                    m_curPuzzleHash = null;
                    m_htUsed.Remove("__current");
                    SaveUsed();
                    FindPuzzle();
                }
                else
                {
                    //отсортируем все
                    m_currentPuzzle.Sort();

                    // Restores the accepted quest and its saved state, which fires
                    // QuestStateChangedCallback during load. A '__qstate' that fails to parse is
                    // ignored, leaving the quest's state as it came from the config.
                    if (m_curPuzzleHash.ContainsKey("__quest"))
                    {
                        string idQuest = m_curPuzzleHash["__quest"].ToString();
                        m_currentQuest = m_currentPuzzle.GetQuest(idQuest);

                        int questState;
                        if (m_curPuzzleHash.ContainsKey("__qstate") && m_curPuzzleHash["__qstate"] != null)
                        {
                            if (int.TryParse(m_curPuzzleHash["__qstate"].ToString(), out questState))
                            {
                                ChangeCurrentQuestState((QuestState)questState);
                            }
                        }
                        
                    }

                    // A quest ID found in the progress table marks the whole quest Finished.
                    // Otherwise each level ID found there is completed on its own.
                    foreach (PuzzleQuest quest in m_currentPuzzle.Quests)
                    {
                        //проверим вопросы
                        if (m_curPuzzleHash.ContainsKey(quest.ID))
                        {
                            quest.State = QuestState.Finished;
                        }
                        else
                        {
                            //посмотрим уровни
                            foreach (QuestLevel level in quest.Levels)
                            {
                                if (m_curPuzzleHash.ContainsKey(level.ID))
                                {
                                    level.Complete();
                                }
                            }
                        }                        
                    }
                }
            }

            // Saves here only when '__state' was missing. The branches above that drop or create
            // progress have already saved on their own.
            if (error)
            {
                SaveUsed();
            }
        }

        /// <summary>
        /// Turns the next playable level into its 1-based global number and also writes it to
        /// State.current.Level. When nothing is left, 0 is written and returned.
        /// </summary>
        public int GetFirstUncompletedLevel()
        {
            int levelNumber = 1;
            QuestLevel q = FindFirstPossibleMatch3Level();
            if (q != null)
                levelNumber = GetLevelNumber(q.ID);
            else
            {
                Debug.LogError("Logic error! can't find uncompleted quest");
                levelNumber = 0;
            }
            State.current.Level = levelNumber;
            return levelNumber;
        }

        /// <summary>
        /// Counts levels in config order across every puzzle and quest, disabled ones included. For
        /// example, with puzzles of 4 and 6 levels, the second level of the second puzzle is number
        /// 6. Returns 0 if the ID is absent.
        /// </summary>
        public int GetLevelNumber(string id)
        {
            int levelNumber = 1;

            foreach (Puzzle puzzle in m_config.Puzzles)
            {                
                foreach (PuzzleQuest quest in puzzle.Quests)
                {
                    foreach (QuestLevel level in quest.Levels)
                    {
                        if (level.ID.Equals(id))
                        {
                            return levelNumber;
                        }
                        levelNumber ++;
                    }
                }
            }
            Debug.LogError(string.Format("level with id '{0}' not found", id));
            return 0;
        }

        /// <summary>
        /// Сохранение данных об использованных вопросах
        /// </summary>
        public void SaveUsed()
        {
            if(m_FutureCompletedLevels != null)
                m_htUsed["__future"] = m_FutureCompletedLevels;
            if (m_curPuzzleHash != null)
                m_htUsed["__current"] = m_curPuzzleHash;


            // NeedApprove is stored as 0, so after a reload it comes back as the state whose value
            // is 0, not as NeedApprove.
            int state = (int)CurrentState;

            if (CurrentState == PuzzleState.NeedApprove)
                state = 0;
                
            m_htUsed["__state"] = state;
            State.current.UsedQuests = m_htUsed;
        }

        /// <summary>
        /// Does nothing during sync or before the map and HUD are loaded. Otherwise it consumes any
        /// match-3 result and refreshes listeners, picks a puzzle and quest, resumes interrupted
        /// rewarding, and runs the one-time on-load actions.
        /// </summary>
        public void Update()
        {
            if (!m_isMapLoaded || !m_isHUDLoad || Singleton<Main>.Instance.synchronizer.IsSynchronizeStarted)//если синхронизация идет - ни о чем таком думать не нужно
                return;

            //на данный момент есть только встраиваемое состяние м3
            //если выходим на карту, то м3 только что отработал
            if (m_m3state == Match3State.StartGame || m_m3state == Match3State.Match3Finished)
            {
                //после завершения м3 получим результат
                Match3Result levelResult = GameQuestsSingleton.LevelResult;
                // The stored result is cleared right after it is read, so it cannot be applied
                // twice.
                GameQuestsSingleton.ClearResultPrefs();

                // A result with nothing completed or failed skips HandleMatch3Result. The state
                // still moves to InTown and the listeners are still refreshed.
                if (levelResult.CompletedGames.Length > 0 || levelResult.FailedGames.Length > 0)
                {

                    m_m3state = Match3State.Match3Finished;
                    HandleMatch3Result(levelResult);
                }
                
                CheckUngivenStars();
                m_m3state = Match3State.InTown;

                // Re-announces the current quest after returning to town. A quest in WaitingDialog
                // gets ApproveQuest as its continuation.
                if (m_currentQuest != null)
                    if (QuestStateChangedCallback != null)
                    {
                        System.Action action = null;
                        if (m_currentQuest.State == QuestState.WaitingDialog)
                        {
                            action = ApproveQuest;
                        }
                        QuestStateChangedCallback(m_currentQuest, action);
                    }

                if (PuzzleStateChangedCallback != null)
                {
                    PuzzleStateChangedCallback(m_currentState, null);
                }
            }

            //если мы никакое задание еще не делали - найдем его
            if (m_currentState == PuzzleState.NotFullfilled)
            {
                // m_IsMainGameCompleteNew stops repeated searches once the config has run out of
                // puzzles.
                if (m_currentPuzzle == null && !m_IsMainGameCompleteNew)
                {
                    FindPuzzle();
                }

                if (m_currentPuzzle != null)
                {
                    // A Finished quest is replaced by the next quest not yet recorded in the
                    // puzzle's progress.
                    if (m_currentQuest == null || m_currentQuest.State == QuestState.Finished)
                    {
                        FindQuest();
                    }
                }

                // IsPuzzleReady moves NotFullfilled to NeedApprove and asks listeners for
                // approval. The save is skipped until the map's building data exists.
                if (m_currentQuest != null
                    && QuestStateChangedCallback != null
                    && IsPuzzleReady(m_currentQuest))
                {
                    SaveUsed();
                }
            }
            else if (m_currentState > PuzzleState.Started)
            {
                if (m_currentPuzzle!=null)
                {
                    m_currentQuest = m_currentPuzzle.Quests[m_currentPuzzle.Quests.Count - 1];
                    ChangeCurrentQuestState(QuestState.Finished);
                }
            }

            // Resumes rewarding that a restart interrupted: Completed goes to Rewarding and
            // Rewarded goes to FinalDialog. ContinueRewarding then decides whether to finish the
            // quest right away.
            if (m_currentQuest != null)
            {
                if ((m_currentQuest.State == QuestState.Completed) || (m_currentQuest.State == QuestState.Rewarded))
                {
                    if (m_currentQuest.State == QuestState.Completed)
                    {
                        //награждение задания
                        ChangeCurrentQuestState(QuestState.Rewarding);
                    }
                    else if (m_currentQuest.State == QuestState.Rewarded)
                    {
                        ChangeCurrentQuestState(QuestState.FinalDialog);
                    }
                    ContinueRewarding(true);

                    SaveUsed();
                }
            }

            // Runs once per load. A puzzle left in DiggedAndRewarded replays its building reward
            // and then advances through comics and recipe. After that, the HUD and the town
            // tutorials are refreshed.
            if (!m_AreSingleOnLoadActionsExecuted)
            {
                if (CurrentState == PuzzleState.DiggedAndRewarded)
                {
                    CheckRewardBuilding(m_currentPuzzle);
                    ReadComics();
                    CompleteRecipe();
                }

                Singleton<Map.Map>.Instance.m_HUD.UpdateQuestUI();
                Tutorial.LaunchTutorialsOnTownLoad();
                m_AreSingleOnLoadActionsExecuted = true;
            }
        }

        /// <summary>
        /// Пометить уровень, как завершенный
        /// </summary>
        public void CompleteLevel()
        {
            if (IsLevelFromPuzzle(m_currentPuzzle, m_currentLevel.ID))
            {
                if (!m_curPuzzleHash.ContainsKey(m_currentLevel.ID))
                {
                    m_curPuzzleHash.Add(m_currentLevel.ID, "1");
                }

                QuestLevel level = GetLevelFromPuzzle(m_currentPuzzle, m_currentLevel.ID);  
                level.Complete();
            }
            else
            {
                //часть уровней, которые будут в будущем
                if (!m_FutureCompletedLevels.ContainsKey(m_currentLevel.ID))
                {
                    m_FutureCompletedLevels.Add(m_currentLevel.ID, "1");
                }
            }
        }

        /// <summary>
        /// Пометить задание, как выполеннное
        /// </summary>
        public void CompleteQuest()
        {
            if ((m_currentQuest != null) && (m_currentState == PuzzleState.Started) && (m_currentQuest.IsDone))
            {
                if (m_currentQuest.State == QuestState.Started)
                {
                    ChangeCurrentQuestState(QuestState.Completed);
                }
                m_curPuzzleHash["__qstate"] = (int)m_currentQuest.State;
                m_lastCompletedQuest = m_currentQuest;
                Singleton<ABTestingData>.Instance.AddUserData(ABTestingData.FilterType.LastCompleteQuest, 
                                                              m_lastCompletedQuest.ID);

                // The quest IDs below are fixed triggers for one-off tutorials, and each tutorial
                // starts only if it hasn't been played.
                if (m_currentQuest.State == QuestState.Rewarded && !Tutorial.IsTutorialPlayed(Tutorial.Type.DailyBonus) && m_currentQuest.ID == "loc00q03")
                {
                    Tutorial.StartTutorial(Tutorial.Type.DailyBonus);
                }

                if (m_currentQuest.State == QuestState.Finished)
                {
                    if (!m_curPuzzleHash.ContainsKey(m_currentQuest.ID))
                    {
                        m_curPuzzleHash.Add(m_currentQuest.ID, "1");
                    }

                    if (!Tutorial.IsTutorialPlayed(Tutorial.Type.Decoration) &&
                        m_currentQuest.ID == "loc01q03")
                    {
                        Tutorial.StartTutorial(Tutorial.Type.Decoration);
                    }

                    if (!Tutorial.IsTutorialPlayed(Tutorial.Type.ToDoList) &&
                        m_currentQuest.ID == "loc01q01")
                    {
                        Tutorial.StartTutorial(Tutorial.Type.ToDoList);
                    }

                    ChangeCurrentPuzzleState(PuzzleState.NotFullfilled);
                    m_currentQuest = null;

                    //PuzzleWindow
                    PuzzleContentController puzzleCont = DialogsManager.GetWindowReference<PuzzleContentController>("PuzzleWindow");
                    puzzleCont.ClearOldPuzzle();

                }
                
                // Moves the puzzle to NeedDigging when every enabled piece-rewarding quest is
                // recorded or is the current quest in FinalDialog. For example, 3 such quests, 2
                // recorded and the third in FinalDialog gives 3 >= 3.
                if (GetCompleteQuestPieces() >= GetMaxQuestPieces() && GetPiecesWithPuzzle()>0)
                {
                    CompletePuzzle();
                    if (Tutorial.IsTutorialPlayed(Tutorial.Type.EnterName) &&
                        !Tutorial.IsTutorialActive(Tutorial.Type.EnterName) &&
                        !Tutorial.IsTutorialPlayed(Tutorial.Type.PuzzleCompleted))
                    {
                        Tutorial.StartTutorial(Tutorial.Type.PuzzleCompleted);
                    }
                }
            }

            SaveUsed();
        }
        
        /// <summary>
        /// Пометить круг, как выполеннный
        /// </summary>
        public void CompletePuzzle()
        {
            if (GetPiecesWithPuzzle() > 0)
            {
                ChangeCurrentPuzzleState(PuzzleState.NeedDigging);
            }
            else if (IsMainGameComplete)
            {
                ChangeCurrentPuzzleState(PuzzleState.CompletedWithNoComics);
                CompleteRecipe();
            }            
            SaveUsed();
        }
        
        /// <summary>
        /// выдача награды за выполнение задания.
        /// Метод может пролкнуть во время загрузки или после выполнения м3. Параметром передается, что метод запущен на загрузке
        /// </summary>
        private void ContinueRewarding(bool calledOnGameStart)
        {
            if (m_currentQuest.HasReward() 
                && (m_currentQuest.State == QuestState.Rewarding) 
                && !State.current.WasCurrentQuestRewarded)
            {
                return;
            }
            else
            {
                Singleton<Map.Map>.Instance.m_HUD.UpdateUndoneQuestsCount();
                OnPuzzleQuestRewarded();
            }
        }

        /// <summary>
        /// Пометить подарок, как полученный
        /// </summary>
        public void CompleteDiggingAndRewarding()
        {
            if (CurrentState == PuzzleState.NeedDigging)
            {
                ChangeCurrentPuzzleState(PuzzleState.DiggedAndRewarded);
                SaveUsed();
            }
        }

        /// <summary>
        /// Пометить развязку, как завершенную
        /// </summary>
        public void ReadComics()
        {
            if (CurrentState == PuzzleState.DiggedAndRewarded)
            {
                
                if (!string.IsNullOrEmpty(m_currentPuzzle.CutsceneID))
                {
                    ChangeCurrentPuzzleState(PuzzleState.ReadComics);
                }
                else ChangeCurrentPuzzleState(PuzzleState.CompletedWithNoComics);

                SaveUsed();
            }
        }

        /// <summary>
        /// Пометить рецепт, как полученный
        /// </summary>
        public void CompleteRecipe()
        {
            if (CurrentState == PuzzleState.ReadComics || CurrentState == PuzzleState.CompletedWithNoComics)
            {
                if (m_currentPuzzle!=null)
                {
                    m_htUsed.Add(m_currentPuzzle.ID, "1");
                    m_currentPuzzle = null; 
                    m_curPuzzleHash = null;
                    m_htUsed.Remove("__current");
                }
                ChangeCurrentPuzzleState(PuzzleState.NotFullfilled);
                Update();             
                SaveUsed();
            }
        }

        /// <summary>
        /// Задание указанного пазла выполнено
        /// </summary>
        /// <param name="id">Идентификатор пазла</param>
        /// <returns></returns>
        public bool IsPuzzleComplete(string id)
        {
            return string.IsNullOrEmpty(id) || (m_htUsed != null && m_htUsed.ContainsKey(id));
        }

        /// <summary>
        /// Задание указанного квеста выполнено в текущем пазле (не стирается при переходе круга)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsQuestCompleteInCurrentPuzzle(string id)
        {
            return string.IsNullOrEmpty(id) || (m_curPuzzleHash != null && m_curPuzzleHash.ContainsKey(id));
        }

        /// <summary>
        /// Посчитать количество выполнений квеста
        /// </summary>
        /// <param name="id">Идентификатор квеста</param>
        /// <returns></returns>
        public int GetQuestCompleteTotalCount(string id)
        {
            int count = 0;
            if( string.IsNullOrEmpty(id) )
            {
                Debug.LogError( "Somehow got a quest with empty id" );
                return count;
            }

            if ((m_curPuzzleHash != null) && (m_curPuzzleHash.ContainsKey(id)))
            {
                count++;
            }

            string pid = GetPuzzleOfQuest(id);

            if (m_htUsed.ContainsKey(pid))
            {
                count += int.Parse(m_htUsed[pid].ToString());
            }
            else
                if(string.Compare(pid.Substring(0, 3),"fin")==0)//если квест - финишер, то количество выполнений финишера будет в хэше m_htUsed
                {
                    if (m_htUsed.ContainsKey("__finisher"))
                    {
                        Hashtable fhash = m_htUsed["__finisher"] as Hashtable;
                        if (fhash.ContainsKey(id))
                        {
                            count += int.Parse(fhash[id].ToString());
                        }
                    }
                }
            return count;
        }

        /// <summary>
        /// A quest ID shorter than five characters makes Substring throw.
        /// </summary>
        private string GetPuzzleOfQuest(string questId)
        {
            // отрезаем q XX от questId - get "loc01" from "loc01q00"
            return questId.Substring(0, 5);
        }

        /// <summary>
        /// Возвращает количество квестов в текущей очереди
        /// </summary>
        /// <param name="withPuzzle">Только с кусочками пазла</param>
        /// <returns>Количество квестов в текущей очереди</returns>
        public int GetMaxQuestPieces(bool withPuzzle = true)
        {
            Puzzle p = m_currentPuzzle;
            if (m_currentPuzzle == null)
            {
                p = LastCompletedPuzzle;
            }
            return p.Quests.FindAll(q => q.Enable && ((withPuzzle && q.RewardPuzzlePiece) || !withPuzzle)).Count;
        }
        /// <summary>
        /// Uses the same filter as GetMaxQuestPieces. A quest counts if it is recorded, or if it is
        /// the current quest in FinalDialog, so CompleteQuest sees a full set before that quest
        /// reaches Finished.
        /// </summary>
        public int GetCompleteQuestPieces(bool withPuzzle = true)
        {
            Puzzle p = m_currentPuzzle;
            var completedCountQuests = 0;
            if (m_currentPuzzle == null)
            {
                p = LastCompletedPuzzle;
            }
            foreach (PuzzleQuest q in p.Quests)
            {
                if (q.Enable && ((withPuzzle && q.RewardPuzzlePiece) || !withPuzzle))
                {
                    if ( IsQuestCompleteInCurrentPuzzle(q.ID) ||
                            ( m_currentQuest != null && q.ID == m_currentQuest.ID && m_currentQuest.State == QuestState.FinalDialog))
                    {
                        completedCountQuests++;
                    }
                }
            }
            return completedCountQuests;
        }

        /// <summary>
        /// Unlike the two methods above, this one ignores Enable, and it returns 0 rather than
        /// falling back when there is no current puzzle.
        /// </summary>
        public int GetPiecesWithPuzzle()
        {
            if (m_currentPuzzle == null)
            {
                return 0;
            }
            return m_currentPuzzle.Quests.FindAll(q => q.RewardPuzzlePiece).Count;
        }

        /// <summary>
        /// найти новый пазл.
        /// </summary>
        /// <returns></returns>
        public Puzzle FindNewPuzzle()
        {
            Puzzle puzzle = null;

            for (int i = 0; i < m_config.Puzzles.Count; i++)
            {
                if (m_config.Puzzles[i].Enable  && !m_htUsed.ContainsKey(m_config.Puzzles[i].ID))
                {
                    puzzle = m_config.Puzzles[i].Copy();
                    break;
                }
            }

            return puzzle;
        }

        /// <summary>
        /// поиск нового задания
        /// </summary>
        private void FindPuzzle()
        {
            if (m_currentState == PuzzleState.DiggedAndRewarded || m_currentState == PuzzleState.NeedDigging)
            {
                return;
            }

            m_currentPuzzle = null;
            m_currentQuest = null;
            m_curPuzzleHash = null;
            ChangeCurrentPuzzleState(PuzzleState.NotFullfilled);

            Config.OverwritingFromResourcesToCache();
            Config.LoadDataFromCache();

            m_currentPuzzle = FindNewPuzzle();

            if (m_currentPuzzle != null)
            {
                m_curPuzzleHash = new Hashtable();
                m_curPuzzleHash.Add("__puzzle", m_currentPuzzle.ID);

                FillPuzzleWithFutureCompletedLevels();
                m_currentPuzzle.Sort();//sort puzzles and quests
            }
            else
            {
                m_IsMainGameCompleteNew = true;
            }

            SaveUsed();

            if (m_isMapLoaded)
            {
                Singleton<Map.Map>.Instance.m_HUD.UpdateQuestUI();
            }
        }

        /// <summary>
        /// Получить следующий вопрос
        /// </summary>
        private void FindQuest()
        {
	        if (m_currentState == PuzzleState.DiggedAndRewarded || m_currentState == PuzzleState.NeedDigging)
            {
                return;
            }

            m_currentQuest = null;

            if (m_currentPuzzle != null)
            {
                m_curPuzzleHash.Remove("__quest");
                if (!IsMainGameComplete || (FindNewPuzzle()==null))
                {
                    foreach (PuzzleQuest q in m_currentPuzzle.Quests)
                    {
                        if (!IsQuestCompleteInCurrentPuzzle(q.ID))
                        {
                            m_currentQuest = q;
                            ChangeCurrentQuestState( QuestState.WaitingDialog );
                            State.current.WasCurrentQuestRewarded = false;
                            break;
                        }
                    }
                }
                else
                {
                    SaveUsed();
                    FindPuzzle();
                }
                SaveUsed();
            }
        }

        /// <summary>
        /// Returns false until Main, its map and the buildings' max-level data exist. In
        /// NotFullfilled it moves to NeedApprove and calls QuestStateChangedCallback directly, so a
        /// subscriber must exist, which Update checks before calling.
        /// </summary>
        private bool IsPuzzleReady(PuzzleQuest q)
        {

            if (Singleton<Game.Main>.Instance == null || Singleton<Game.Main>.Instance.map == null || Singleton<Game.Main>.Instance.map.MapObjectsController.buildingsMaxLevel == null)
                return false;
                       
            if (m_currentState != PuzzleState.NotFullfilled)
            {
                return true;
            }
            
            ChangeCurrentPuzzleState(PuzzleState.NeedApprove);
            QuestStateChangedCallback(m_currentQuest, ApproveQuest);
            return true;
        }

       
        /// <summary>
        /// принять задание в работу
        /// </summary>
        public void ApproveQuest()
        {
            if (m_currentState == PuzzleState.NeedApprove)
            {
                ChangeCurrentPuzzleState(PuzzleState.Started);
                ChangeCurrentQuestState(QuestState.Started);

                m_curPuzzleHash["__quest"] = m_currentQuest.ID;
                m_curPuzzleHash["__qstate"] = (int)m_currentQuest.State;

                SaveUsed();
                Singleton<Map.Map>.Instance.m_HUD.UpdateQuestUI();

                Analytics.CityEventCategory cityCategory = Analytics.CityEventCategory.Quest;
                System.Collections.Hashtable eventParams = new System.Collections.Hashtable();
                eventParams.Add(m_currentQuest.ID, "Take");
                Analytics.SendCityAnalytic(cityCategory, eventParams);

                CompleteQuest();
            }
        }

        /// <summary>
        /// Является ли круг наградным?
        /// </summary>
        /// <returns>Круг наградный</returns>
        public bool HasPuzzleReward()
        {
            if (m_currentPuzzle == null)
            {
                return false;
            }
            foreach (PuzzleQuest q in m_currentPuzzle.Quests)
            {
                if (q.RewardPuzzlePiece)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the puzzle reward through CutsceneCaller only when it names a building ID. The
        /// puzzle must be non-null.
        /// </summary>
        private void CheckRewardBuilding(Puzzle puzzle)
        {
            if (!string.IsNullOrEmpty(puzzle.Reward.BuildingInfo.Id))
            {
                CutsceneCaller.Run(puzzle.Reward, null, null);
            }
        }

        /// <summary>
        /// Возвращает текщий квестовый объект, из которго стартуют задания
        /// </summary>
        /// <returns>Квестовый (говорящий) объект</returns>
        public IQuestObject GetCurrentQuestObject()
        {
            return m_QuestObjectsController.GetCurrentQuestObject();
        }

        /// <summary>
        /// Возвращает позицию текущего квестового объекта в мире
        /// </summary>
        /// <param name="questObject">Квестовый (говорящий) объект, который возвращается как out параметр</param>
        /// <returns>Позицию в мире</returns>
        public Vector2 GetCurrentQuestObjectPosition(out IQuestObject questObject)
        {
            return m_QuestObjectsController.GetCurrentQuestObjectPosition(out questObject);
        }


        /// <summary>
        /// Начать прохождение Уровня
        /// </summary>
        /// <param name="lvl">Уровень</param>
        public void StartMatch3(QuestLevel lvl)
        {
            if (!lvl.IsDone)
            {
                Map.Map map = Singleton<Map.Map>.Instance;

                StartLevel(lvl.ID);

                IsMapLoaded = false;
                IsHUDLoaded = false;

                DialogsManager.GetWindowFSMUnityUI("QuestWindow").Hide(false, true);
                
                LoadMatch3Game info = new LoadMatch3Game();
                info.LevelPath = lvl.ID;
                info.Number = GetLevelNumber(lvl.ID);
                info.Stars = lvl.Stars;
                info.ShowExitToTownButton = lvl.ExitToTownButton;
                info.ShowPlayNextLevelButton = lvl.PlayNextLevelButton;
                info.QuestType = QuestType.PlayLine;

                ItemLevel elementLvl = State.player.elementLevels;
                info.m_BlueElementLevel = elementLvl.GetLevelByKey(ItemLevel.ElementKey.Blue);
                info.m_GreenElementLevel = elementLvl.GetLevelByKey(ItemLevel.ElementKey.Green);
                info.m_RedElementLevel = elementLvl.GetLevelByKey(ItemLevel.ElementKey.Red);
                info.m_YellowElementLevel = elementLvl.GetLevelByKey(ItemLevel.ElementKey.Yellow);
                info.m_BlackElementLevel = elementLvl.GetLevelByKey(ItemLevel.ElementKey.Black);
                info.m_WhiteElementLevel = elementLvl.GetLevelByKey(ItemLevel.ElementKey.White);

                GameController.InitFromTown(info);
                Singleton<Main>.Instance.synchronizer.SwitchToMatch3();

                SendStartGameAnalytic(Analytics.CityEventCategory.StartGame, lvl.ID);
            }
        }

        /// <summary>
        /// Начать первый возможный Уровень
        /// </summary>
        public void StartFirstPossibleMatch3Level()
        {
            QuestLevel lvl = FindFirstPossibleMatch3Level();
            if (lvl != null)
            {
                StartMatch3(lvl);
            }
        }
        
        /// <summary>
        /// Returns the level right after currentId in the flattened config order, crossing quest
        /// and puzzle boundaries. For example, the last level of a quest is followed by the first
        /// level of the next quest. It logs and returns an empty string when currentId is last or
        /// absent.
        /// </summary>
        public string GetNextLevelId(string currentId)
        {
            bool findcurrent = false;

            foreach (Puzzle puzzle in m_config.Puzzles)
            {
                foreach (PuzzleQuest quest in puzzle.Quests)
                {
                    foreach (QuestLevel level in quest.Levels)
                    {
                        if (findcurrent)
                        {
                            return level.ID;
                        }
                        
                        if (level.ID.Equals(currentId))
                        {
                            findcurrent = true;
                            continue;
                        }
                    }
                }
            }
            Debug.LogError("next level not found");
            return string.Empty;
        }

        /// <summary>
        /// Найти первый возможный Уровень
        /// </summary>
        /// <returns>Уровень</returns>
        public QuestLevel FindFirstPossibleMatch3Level()
        {
            QuestLevel lvl = null;
            bool questFound = false;
            if (m_currentQuest != null && m_currentQuest.State != QuestState.Finished)
            {                
                //если активный квест есть - выбираем из нег, иначе - из других квестов
                foreach (QuestLevel level in m_currentQuest.Levels)
                {
                    if (!level.IsDone)
                    {
                        lvl = level;
                        questFound = true;
                        break;
                    }
                }
            }

            if (!questFound)
            {
                bool found = false;
                if (CurrentPuzzle != null)
                {
                    
                    foreach (PuzzleQuest quest in CurrentPuzzle.Quests)
                    {
                        if (IsQuestCompleteInCurrentPuzzle(quest.ID))
                            continue;
                        foreach (QuestLevel level in quest.Levels)
                        {
                            if (!level.IsDone)
                            {
                                lvl = level;
                                found = true;
                                break;
                            }
                        }
                        if (found)
                            break;
                    }
                }
                if(!found)
                {
                    found = false;
                    foreach(Puzzle puzzle in m_config.Puzzles)
                    {
                        if(IsPuzzleComplete(puzzle.ID))
                            continue;
                        if(m_currentPuzzle != null && puzzle.ID == m_currentPuzzle.ID)
                            continue;
                        foreach (PuzzleQuest quest in puzzle.Quests)
                        {
                            foreach (QuestLevel level in quest.Levels)
                            {
                                if (!(m_FutureCompletedLevels.ContainsKey(level.ID)))
                                {
                                    lvl = level;
                                    found = true;
                                    break;
                                }
                            }
                            if (found)
                                break;
                        }
                        if (found)
                            break;
                    }
                }
            }
            return lvl;
        }

        /// <summary>
        /// Skips finished puzzles. Inside each remaining puzzle, quests recorded in the current
        /// progress are skipped too.
        /// </summary>
        public QuestLevel GetLevelFromConfig(string levelId)
        {
            QuestLevel level = null;

            foreach (Puzzle puzzle in m_config.Puzzles)
            {
                if (IsPuzzleComplete(puzzle.ID))
                    continue;
                level = GetLevelFromPuzzle(puzzle, levelId);
                if (level != null)
                    break;
            }

            return level;
        }

        private QuestLevel GetLevelFromPuzzle(Puzzle puzzle, string levelId)
        {
            QuestLevel level = null;

            foreach (PuzzleQuest quest in puzzle.Quests)
            {
                if (IsQuestCompleteInCurrentPuzzle(quest.ID))
                    continue;
                level = GetLevelFromQuest(quest, levelId);
                if (level != null)
                    break;
            }
            
            return level;
        }

        private QuestLevel GetLevelFromQuest(PuzzleQuest quest, string levelId)
        {
            QuestLevel level = null;
            
            foreach (QuestLevel l in quest.Levels)
            {
                if (l.ID == levelId)
                {
                    level = l;
                    break;
                }
            }
            
            return level;
        }

        /// <summary>
        /// Checks every quest without stopping at the first match and without the recorded-quest
        /// filter, so it also finds levels of recorded quests.
        /// </summary>
        private bool IsLevelFromPuzzle(Puzzle puzzle, string levelId)
        {
            bool has = false;
            
            foreach (PuzzleQuest quest in puzzle.Quests)
            {
                if (quest.GetLevel(levelId) != null)
                    has = true;
            }
            
            return has;
        }

        /// <summary>
        /// дополним пазл ранее завершенными уровнями.
        /// </summary>
        private void FillPuzzleWithFutureCompletedLevels()
        {
            if (m_FutureCompletedLevels != null)
            {
                var toDeleteFromFuture = new List<string>();

                foreach (DictionaryEntry entry in m_FutureCompletedLevels)
                {
                    if (IsLevelFromPuzzle(m_currentPuzzle, entry.Key.ToString()))
                    {
                        //add to hashtable and complete level
                        m_curPuzzleHash.Add(entry.Key.ToString(), entry.Value.ToString());
                        
                        foreach (PuzzleQuest quest in m_currentPuzzle.Quests)
                        {
                            QuestLevel level = quest.GetLevel(entry.Key.ToString());
                            
                            if (level != null)
                            {
                                level.Complete();
                            }
                        }

                        toDeleteFromFuture.Add(entry.Key.ToString());
                    }

                }
                //delete from future list
                foreach (var id in toDeleteFromFuture)
                {
                    m_FutureCompletedLevels.Remove(id);
                }
                toDeleteFromFuture.Clear();
            }

        }
        
        /// <summary>
        /// Forces the current quest to Rewarding without running ContinueRewarding. A current quest
        /// is required.
        /// </summary>
        public void StartQuestRewardingFromConsole()
        {
            ChangeCurrentQuestState(QuestState.Rewarding);
        }
        
        /// <summary>
        /// Clears the finisher flag and the no-puzzles-left flag so FindPuzzle can choose again.
        /// FindPuzzle still returns early in NeedDigging or DiggedAndRewarded.
        /// </summary>
        public void StopFinisherAndStartNewPuzzle()
        {
            Game.State.player.Finisher.IsFinisherStarted = false;
            m_IsMainGameCompleteNew = false;
            FindPuzzle();
        }
        
        /// <summary>
        /// Reports the level start together with the player's two currencies, the bomb count and
        /// the three starting-bonus counts.
        /// </summary>
        public void SendStartGameAnalytic(Analytics.CityEventCategory category, string iD)
        {
            Analytics.SendCityLevelEvent(category, iD,
                Game.State.player.PremiumCurrency.Val, Game.State.player.GameCurrency.Val,
                (int)Game.State.player.BombBonusCount,
                (int)Game.State.player.FirstStartingBonusCount, (int)Game.State.player.SecondStartingBonusCount, (int)Game.State.player.ThirdStartingBonusCount);
        }
    }
}
