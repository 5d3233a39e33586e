/*
 * Builds the level's goal list from its descriptions, shows one or two goal panels, and keeps each
 * goal's logical and displayed progress in step with removals on the field. InitializeController
 * creates goals into slots keyed by creation order and binds the matching TargetUIFormatter
 * arrays. It then subscribes both update handlers to the field stats' OnDeleteElement event and
 * opens the start dialog, whose callback starts the game. Each deletion key is compared with the
 * Key stored on every goal, which updates that goal's logic state and view state separately.
 * Completion queries read the logic state, while AreVisualStatesUpdated also waits for move chips
 * to land. Clear removes the subscriptions and hides the panels.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    /// <summary>
    /// Часть контроллера отвечает за показ цель игры и статуса их выполнения на экран.
    /// Хранит в себе информацию об выбранных цельях и актуальных данных о состоянии их реализации на экране.
    /// </summary>
    public class TargetController : MonoBehaviour
    {
        /// <summary>
        /// Тип цели (исходя из кол-ва цели будут показаны на экране)
        /// </summary>
        public enum TargetType
        {
            /// <summary>
            /// Slot of a goal in m_targets and in the UI; TargetNone makes
            /// IsLogicStateTargetCompleted return false.
            /// </summary>
            Target1 = 0,
            Target2 = 1,
            TargetNone
        }

        /// <summary>
        /// GameObject с Ui цели, если одна цель
        /// </summary>
        [Header("One target")]
        [SerializeField]
        private GameObject m_OneTargetGO;
        /// <summary>
        /// Визуализаторы для Ui цели, если одна цель
        /// </summary>
        [SerializeField]
        private TargetUIFormatter[] m_OneTargetFormatters;

        /// <summary>
        /// GameObject с Ui цели, если две цели
        /// </summary>
        [Header("Two targets")]
        [SerializeField]
        private GameObject m_TwoTargetsGO;
        /// <summary>
        /// Визуализаторы для Ui цели 1, если две цели
        /// </summary>
        [SerializeField]
        private TargetUIFormatter[] m_TwoTargetsFirstFormatters;
        /// <summary>
        /// Визуализаторы для Ui цели 2, если две цели
        /// </summary>
        [SerializeField]
        private TargetUIFormatter[] m_TwoTargetsSecondFormatters;

        /// <summary>
        /// Все интерфейсные визуализаторы цели
        /// </summary>
        private TargetUIFormatter[] m_AllTargetsFormatters;

        /// <summary>
        /// Трансформ, в который летят фишки с ходами
        /// </summary>
        [SerializeField]
        [Tooltip("Цель полета фишки с ходами")]
        [Space(10)]
        private Transform chipMovesTransform;

        /// <summary>
        /// словарь целей Ключ: тип цели, Значение: информация о цели игры
        /// </summary>
        private Dictionary<TargetType, TargetBase> m_targets = new Dictionary<TargetType, TargetBase>();

        /// <summary>
        /// Builds a new list on each access, so callers can change it without touching the
        /// dictionary.
        /// </summary>
        public List<TargetBase> Targets => m_targets.Values.ToList();

        /// <summary>
        /// Returns null for an empty slot, so with one goal Target2 yields null.
        /// </summary>
        public TargetBase GetTarget(TargetType targetType)
        {
            if(m_targets.ContainsKey(targetType))
            {
                return m_targets[targetType];
            }
            return null;
        }

        /// <summary>
        /// Список фишек, летящих на цель
        /// </summary>
        private List<GameElementChipMovesView> m_chipMovesFly = new List<GameElementChipMovesView>();

        /// <summary>
        /// A chip stays in the list between AddChip and RemoveChip; while any chip remains,
        /// AreVisualStatesUpdated returns false.
        /// </summary>
        public void AddChip(GameElementChipMovesView chipMovesView)
        {
            m_chipMovesFly.Add(chipMovesView);
        }

        public void RemoveChip(GameElementChipMovesView chipMovesView)
        {
            m_chipMovesFly.Remove(chipMovesView);
        }

        /// <summary>
        /// Все ли фишки с ходами долетели на цель
        /// </summary>
        /// <returns></returns>
        private bool IsChipMovesFly()
        {
            // True when no chip is registered, that is, when none is still in flight.
            return m_chipMovesFly.Count == 0 ? true : false;
        }

        /// <summary>
        /// True only when every goal's displayed count has caught up with its logical count and no
        /// move chip is in flight.
        /// </summary>
        public bool AreVisualStatesUpdated()
        {
            return !IsTargetsToFly() && IsChipMovesFly();
        }

        public Transform GetChipTarget()
        {
            return chipMovesTransform;
        }

        /// <summary>
        /// Finds the formatter bound to this slot's goal by reference and returns null when no
        /// formatter carries it. Needs InitializeController to have run first, so that
        /// m_AllTargetsFormatters exists.
        /// </summary>
        public Transform GetTargetTransform(TargetType targetType)
        {
            var target = GetTarget(targetType);
            var formatter = m_AllTargetsFormatters.FirstOrDefault(foramtter => foramtter.TargetBase == target);
            if (formatter == null)
                return null;
            return formatter.m_root;
        }

        /// <summary>
        /// Инициализировать список целей и добавить их в словарь
        /// </summary>
        public void InitializeController(GameObjectsFactory.TargetDescription[] targets)
        {
            // The slot key is the order among created targets. If CreateTarget returns null for
            // a description, it is skipped and later targets take the next free slot.
            for (int i = 0; i < targets.Length; i++)
            {
                var target = CreateTarget(targets[i]);
                if (target != null)
                {
                    // The key is generated from the same description as the goal, and the update
                    // handlers compare deletion keys against it.
                    target.Key = GameFieldControllerStatsKeyGenerator.GenerateKey(targets[i]);
                    m_targets.Add((TargetType)m_targets.Count, target);
                }
            }

            // The formatter list restarts empty, and InitializeTargetUI appends only the
            // formatters it binds.
            m_AllTargetsFormatters = new TargetUIFormatter[0];
            InitializeTargetUI(m_targets.Count);
            // Both handlers run for each deletion; Clear removes exactly these two subscriptions.
            GameControllerBase.GameFieldController.Stats.OnDeleteElement += UpdateLogicStateTargets;
            GameControllerBase.GameFieldController.Stats.OnDeleteElement += UpdateViewStateTargets;
            // The game itself starts only from the start dialog's callback, through
            // ActiveControllers.
            Adapters.DialogAdapter.ShowStartTargetsInfoDialog(Adapters.LocalizationAdapter.GetString(m_startWindowHeader), string.Empty, () => { ActiveControllers(); } );
        }

        /// <summary>
        /// Localization key for the start dialog header, resolved through LocalizationAdapter.
        /// </summary>
        private string m_startWindowHeader = "match3.targets.windows.start.header";

        /// <summary>
        /// Активировать контроллеры
        /// </summary>
        private void ActiveControllers()
        {
            // ===== Инициализация бонуса =====
            TestAdapter.StarBonusInit();

            // Everything after the start bonus runs in its completion callback, in this order:
            // queued tasks are force-cleaned, the tutorial is initialised, the game is started,
            // the match helper is run and the level-start notification is sent.
            MatchLogic.Instance.ActivateStartBonus(() =>
            {
                GameControllerBase.TaskManager.ForceClean();
                GameControllerBase.TutorialController.Init();
                GameControllerBase.Instance.StartGame();
                GameControllerBase.MatchHelperController.Run(true, true);
                TestAdapter.OnLevelStart();
            });
        }

        /// <summary>
        /// Создать цель
        /// </summary>
        /// <param name="descr">Описание цели</param>
        private TargetBase CreateTarget(GameObjectsFactory.TargetDescription descr)
        {
            // A description of any type not listed leaves target null, and InitializeController
            // then skips it. Color6 is the only type that also takes a colour.
            TargetBase target = null;

            switch (descr.m_type)
            {
                case TargetBase.Type.Balloon:
                    target = new BalloonTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Box:
                    target = new BoxTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Carpet:
                    target = new CarpetTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Color6:
                    target = new Color6Target(descr.m_color, descr.m_quantity);
                    break;
                case TargetBase.Type.LightStar:
                    target = new LightStarTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Stone:
                    target = new StoneTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Weight:
                    target = new WeightTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Diamond:
                    target = new DiamondTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Sand:
                    target = new SandTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.CrystalBall:
                    target = new CrystalBallTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.PearlBank:
                    target = new PearlBankTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Bear:
                    target = new BearTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.MultilevelStone:
                    target = new MultiStoneTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Flower:
                    target = new FlowerTarget(descr.m_quantity);
                    break;
                case TargetBase.Type.Gift:
                    target = new GiftTarget(descr.m_quantity);
                    break;
            }
            return target;
        }

        public RectTransform _twoTargetContent;

        /// <summary>
        /// Only counts 1 and 2 have panels; with no goals or more than two, nothing is shown and no
        /// formatter is bound.
        /// </summary>
        private void InitializeTargetUI(int count)
        {
            switch (count)
            {
                case 1:
                    InitializeOneTargetUI();
                    break;
                case 2:
                    InitializeTwoTargetUI();
                    break;
                default:
                    break;
            }
        }

        private void HideTargets()
        {
            m_OneTargetGO.SetActive(false);
            m_TwoTargetsGO.SetActive(false);
        }

        private void InitializeOneTargetUI()
        {
            InitializeFormatters(m_OneTargetFormatters, GetTarget(TargetType.Target1));
            m_AllTargetsFormatters = m_AllTargetsFormatters.Concat(m_OneTargetFormatters).ToArray();
            m_OneTargetGO.SetActive(true);
        }

        private void InitializeTwoTargetUI()
        {
            // Shifts the two-goal content right by a quarter of its width; with a width of 400,
            // its x becomes 100.
            _twoTargetContent.localPosition = new Vector2(_twoTargetContent.rect.width / 4, _twoTargetContent.localPosition.y);
            InitializeFormatters(m_TwoTargetsFirstFormatters, GetTarget(TargetType.Target1));
            InitializeFormatters(m_TwoTargetsSecondFormatters, GetTarget(TargetType.Target2));
            m_AllTargetsFormatters = m_AllTargetsFormatters.Concat(m_TwoTargetsFirstFormatters).Concat(m_TwoTargetsSecondFormatters).ToArray();
            m_TwoTargetsGO.SetActive(true);
        }

        /// <summary>
        /// Binds each formatter to the goal. When the goal's quantity is above 100, the two-goal
        /// content is moved to its width minus 176, for example 224 for a width of 400. This also
        /// runs for the one-goal panel, and it overrides the quarter-width offset set before the
        /// call.
        /// </summary>
        private void InitializeFormatters(TargetUIFormatter[] formatters, TargetBase target)
        {
            foreach (var formatter in formatters)
            {
                formatter.Init(target);
                if (target.Quantity > 100)
                {
                    _twoTargetContent.localPosition = new Vector2(_twoTargetContent.rect.width - 176, _twoTargetContent.localPosition.y);
                }
            }
        }

        public void UpdateLogicStateTargets(string key)
        {
            // Goal counts change only while the game state is Playing or FinishGame; deletions in
            // any other state are ignored.
            if (GameControllerBase.Instance.State == GameController.GameState.Playing || GameControllerBase.Instance.State == GameController.GameState.FinishGame)
            {


                List<TargetBase> values = m_targets.Values.ToList();
                for (int i = 0; i < values.Count; i++)
                {
                    // Every goal with a matching key is updated, so two goals sharing a key both
                    // count the same deletion.
                    if (values[i].Key == key)
                    {
                        values[i].UpdateLogicTargetState();
                    }
                }
            }
        }

        /// <summary>
        /// Same state and key filtering as UpdateLogicStateTargets, but it advances the displayed
        /// progress through UpdateViewTargetBase.
        /// </summary>
        public void UpdateViewStateTargets(string key)
        {
            if (GameControllerBase.Instance.State == GameController.GameState.Playing || GameControllerBase.Instance.State == GameController.GameState.FinishGame)
            {


                List<TargetBase> values = m_targets.Values.ToList();
                for (int i = 0; i < values.Count; i++)
                {
                    if (values[i].Key == key)
                    {
                        values[i].UpdateViewTargetBase();
                    }
                }
            }
        }

        /// <summary>
        /// Выполнены все цели?
        /// </summary>
        public bool IsTargetsCompleted()
        {
            // Returns true when there are no goals at all.
            foreach (var target in m_targets.Values.ToList())
            {
                if (!target.IsComplete())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Выполнена даннаяя цель?
        /// </summary>
        /// <param name="typeTarget"></param>
        /// <returns></returns>
        public bool IsLogicStateTargetCompleted(TargetType typeTarget)
        {
            // Any other slot must hold a goal, because the dictionary indexer throws
            // KeyNotFoundException for a missing key.
            if (typeTarget == TargetType.TargetNone)
                return false;
            return m_targets[typeTarget].IsComplete();
        }

        /// <summary>
        /// Выполнены все логические цели?
        /// </summary>
        public bool IsLogicStatesTargetsCompleted()
        {
            // Also true for an empty goal list; SwapElementsController uses it to stop drags and
            // taps once every goal is met.
            foreach (var target in m_targets.Values.ToList())
            {
                if (!target.IsComplete())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Летят ли цели?
        /// </summary>
        private bool IsTargetsToFly()
        {
            foreach (var target in m_targets.Values.ToList())
            {
                // Any goal whose displayed and logical counts differ, for example 3 logically and
                // 5 shown, makes this return true.
                if (target.CountView != target.CountLogic)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Завершить цели
        /// </summary>
        public void ForceCompleteTargets()
        {
            // Calls ForceComplete on each goal currently in the dictionary.
            foreach (var target in m_targets.Values.ToList())
            {
                target.ForceComplete();
            }
        }

        /// <summary>
        /// Очистка подписок и списков
        /// </summary>
        public void Clear()
        {
            // Removes the two handlers added by InitializeController, so later deletions no longer
            // reach the goals.
            GameControllerBase.GameFieldController.Stats.OnDeleteElement -= UpdateLogicStateTargets;
            GameControllerBase.GameFieldController.Stats.OnDeleteElement -= UpdateViewStateTargets;

            foreach (var formatter in m_AllTargetsFormatters)
            {
                formatter.Clear();
            }

            // After this, GetTarget returns null for every slot and the completion queries return
            // true until the controller is initialised again.
            m_targets.Clear();
            HideTargets();
        }
    }
}
