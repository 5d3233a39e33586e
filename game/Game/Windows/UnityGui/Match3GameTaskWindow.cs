/*
 * Runs the pre-level task window, which shows the level targets, lets the player choose starting
 * bonuses and, on OK, passes the choices to IntroductoryBonusesController before calling the given
 * callback. Awake resets the stored show counter and binds the close button and the start button
 * animations. InitializeWindow runs before each showing: it rebinds OK, starts the starting-bonus
 * tutorial or auto-selects the most effective bonus, and on the first three initialisations shows
 * one random combination hint. ShowDialog and HideDialog show or hide tutorial text in a dialog.
 */
using System;
using System.Collections.Generic;
using Game;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.Windows.UnityGui
{
    public class Match3GameTaskWindow : Match3GameFormattersWindow
    {
        /// <summary>
        /// Key under which the initialisation count is stored in player state.
        /// </summary>
        private const string FixTimesShowWindow = "HintsWindow";

        [SerializeField] private UnityUISimpleButton m_okBtn;
        [SerializeField] private UnityUISimpleButton m_closeBtn;

        /// <summary>
        /// Set to the bonus whose tutorial InitializeWindow starts; null when no tutorial runs.
        /// </summary>
        [NonSerialized] public Match3StartingBonusItemView m_IntroductoryBonusTutorial = null;
        public List<Match3StartingBonusItemView> m_IntroductoryBonuses = new List<Match3StartingBonusItemView>();
        [Tooltip("root подсказок комбинаций СФ при старте окна")]
        public Transform m_rootHints;
        [Tooltip("BackGround подсказок СФ")]
        public GameObject m_backGround;

        private Animator m_GameTaskAnimator;
        /// <summary>
        /// False after each InitializeWindow until the first show animation ends; it selects the
        /// slow or quick start button trigger.
        /// </summary>
        private bool m_isReapeteWindow = false;
        /// <summary>
        /// InitializeWindow calls since Awake; stored under FixTimesShowWindow and compared with 3
        /// to decide whether hints appear.
        /// </summary>
        private int m_repeatInitialize = 0;

        [Tooltip("Объект диалога подсказки пандоры в туторе")]
        [SerializeField] private GameObject m_dialogWindow;
        [Tooltip("Текст в диалоговом окне")]
        [SerializeField] private Text m_dialogText;

        [Tooltip("Аниматор кнопки начать")]
        [SerializeField] private Animator _startButtonAnimator;

        [Tooltip("Контролер анимации окна заданий")]
        [SerializeField] private WindowAnimationController _windowAnimationController;

        private void Awake()
        {
            m_GameTaskAnimator = GetComponent<Animator>();
            m_repeatInitialize = 0;
            // Writes 0, so hint counting restarts whenever this window object awakes.
            State.player.Set(FixTimesShowWindow, m_repeatInitialize);

            m_closeBtn.NotFsmAction = () =>
            {
                // The first level of a GameEvent or Finisher quest is left directly like PlayLine
                // or a zero-turn start; later levels of those quests get a leave warning, and
                // other quest types do nothing.
                bool dailyCraneMission = GameControllerBase.Instance.QuestType == QuestType.GameEvent &&
                                          GameControllerBase.Instance.LevelIndex == 1;
                bool finisherMission = GameControllerBase.Instance.QuestType == QuestType.Finisher &&
                                        GameControllerBase.Instance.LevelIndex == 1;
                if (GameControllerBase.Instance.QuestType == QuestType.PlayLine
                    || GameControllerBase.Instance.IsZeroTurn || dailyCraneMission || finisherMission)
                {
                    GameControllerBase.Instance.OnBackToTownClick();
                }
                else if (GameControllerBase.Instance.QuestType == QuestType.Finisher
                         || GameControllerBase.Instance.QuestType == QuestType.GameEvent)
                {
                    DialogsManager.GetWindowFSMUnityUI("M3LeaveWarningWindow", "Match3/")
                        .Show();
                }
            };

            _windowAnimationController.OnEndShowWindow += () =>
                {
                    // The first show after InitializeWindow plays ShowSlow; any further show
                    // without reinitialising plays ShowQuick.
                    _startButtonAnimator
                        .SetTrigger(m_isReapeteWindow ? "ShowQuick" : "ShowSlow");
                    m_isReapeteWindow = true;
                };

            _windowAnimationController.OnStartHideWindow += () =>
            {
                _startButtonAnimator.SetTrigger("Hide");
            };
        }

        public void InitializeWindow(System.Action onOk = null)
        {
            HideFormatters();

            // Counts this initialisation for the hint limit and makes the next show animation slow
            // again.
            m_repeatInitialize += 1;
            m_isReapeteWindow = false;

            TargetBase firstTarget =
                GameControllerBase.TargetController.GetTarget(TargetController.TargetType.Target1);
            TargetBase secondTarget =
                GameControllerBase.TargetController.GetTarget(TargetController.TargetType.Target2);

            if (firstTarget == null && secondTarget == null)
            {
                throw new NullReferenceException("No one target found.");
            }

            // Unlike the lost window, a formatter is shown for any existing target whatever
            // InitializeFormatter returns.
            if (firstTarget != null)
            {
                InitializeFormatter(m_firstTargetFormatter, firstTarget);
                m_firstTargetFormatter.gameObject.SetActive(true);
            }

            if (secondTarget != null)
            {
                InitializeFormatter(m_secondTargetFormatter, secondTarget);
                m_secondTargetFormatter.gameObject.SetActive(true);
            }

            // Rebinding on each call replaces the previous callback; the chosen bonuses are
            // recorded before onOk runs.
            m_okBtn.NotFsmAction = () =>
            {
                SetChosenIntroductoryBonuses();

                if (onOk != null)
                {
                    onOk();
                }
            };

            m_IntroductoryBonusTutorial = null;

            bool fromTutorial = false;

            // The first bonus in list order whose type is in the tutorial starts the tutorial,
            // ends the search and suppresses auto-selection.
            foreach (var bonus in m_IntroductoryBonuses)
            {
                if (GameControllerBase.TutorialController.IsStartingBonusInTutorial(bonus.BonusTypeAsBonusActivityModelType))
                {
                    ShowTutorial(bonus);
                    fromTutorial = true;
                    break;
                }
            }

            // Auto-selection clicks the matching bonus, which always ends Chosen, then clears the
            // flag so it happens only once.
            if (!fromTutorial && GameControllerBase.IntroductoryBonusesController.ApplyMostEffectiveBonus)
            {
                foreach (var bonus in m_IntroductoryBonuses)
                {
                    if (bonus.BonusType == GameControllerBase.IntroductoryBonusesController.MostEffectiveBonus)
                    {
                        bonus.ClickBonus();
                        break;
                    }
                }
                GameControllerBase.IntroductoryBonusesController.SetUsingMostEffectiveBonus(false);
            }

            // For example, the fourth initialisation stores 4, which exceeds 3, so the hints that
            // HowManyTimesShowWindow hid stay hidden.
            if (HowManyTimesShowWindow(m_repeatInitialize))
            {
                RandomHints(true);
            }
        }

        private void SetChosenIntroductoryBonuses()
        {
           // One entry per bonus view, in list order; CheckUsage also clears each view's Chosen
           // state.
           IntroductoryBonusesController.BonusSettings[] bonuses =
                new IntroductoryBonusesController.BonusSettings[m_IntroductoryBonuses.Count];

            for (var i = 0; i < m_IntroductoryBonuses.Count; i++)
            {
                bonuses[i] = m_IntroductoryBonuses[i].CheckUsage();
            }

            GameControllerBase.IntroductoryBonusesController.SetBonuses(bonuses);
        }

        private void ShowTutorial(Match3StartingBonusItemView bonus)
        {
            m_IntroductoryBonusTutorial = bonus;

            Tutorial.StartMatch3Tutorial(Tutorial.Type.Match3IntroBonus);
        }

        #region Match3GameTask Get таск в окно 

        private void RandomHints(bool enable)
        {
            //обучение
            if (State.player.Get<int[]>("tutorials") == null) return;
            // Hints are skipped when the player's tutorials array is missing or has fewer than two
            // entries.
            if (State.player.Get<int[]>("tutorials").Length < 2) return;
            
            m_backGround.SetActive(enable);
            
            // All hints are hidden first, then one child at a random index from 0 to childCount -
            // 1 is shown only when enable is true; the background follows enable.
            for (int i = 0; i < m_rootHints.childCount; i++)
                m_rootHints.GetChild(i).gameObject.SetActive(false);
            int idx = UnityEngine.Random.Range(0, m_rootHints.childCount);
            m_rootHints.GetChild(idx).gameObject.SetActive(enable);
        }

        private void ShowButtonStartAnim(string trigger)
        {
            m_GameTaskAnimator.SetTrigger(trigger);
        }

        /// <summary>
        /// Сколько раз отобразить окно подсказок
        /// </summary>
        private bool HowManyTimesShowWindow(int value)
        {
            // Stores the current count and hides the hints, so the caller re-enables them only
            // while the stored count is 3 or less.
            State.player.Set(FixTimesShowWindow, m_repeatInitialize);
            RandomHints(false);
            return State.player.Get<int>(FixTimesShowWindow) <= 3;
        }

        #endregion
        #region Диалоги подсказок

        /// <summary>
        /// Показать подсказку в диалоге
        /// </summary>
        public void ShowDialog(string text)
        {
            // Does nothing when either dialog reference is unassigned.
            if(m_dialogWindow == null || m_dialogText == null) return;
            m_dialogWindow.SetActive(true);
            m_dialogText.text = text;
        }
        /// <summary>
        /// Скрыть подсказку в диалоге
        /// </summary>
        public void HideDialog()
        {
            if (m_dialogWindow == null || m_dialogText == null) return;
            m_dialogWindow.SetActive(false);
            m_dialogText.text = string.Empty;
        }
        #endregion
    }
}
