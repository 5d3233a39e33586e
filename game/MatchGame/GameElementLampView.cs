/*
 * Drives a lamp element that climbs through grades when hit and, at its third grade, sends light
 * stars to elements on the board. Initialize must run once before use; Start throws otherwise.
 * Each TryKill upgrades the model and queues an UpgradeLampTask, and TaskIsComplite works through
 * the queue one task at a time. Once the third grade is reached, further hits only raise an
 * overflow count and start an AutoMatchTouchTask until MoveIsStarted is called. LightUpField picks
 * random target elements and records a MoveObjectFromLampTask that creates a light star on each;
 * animation finish handlers forward to settable Action properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class GameElementLampView : GameElementBaseView
    {
        /// <summary>
        /// One object per grade, indexed by the integer value of LampGrades; only the current one
        /// is active.
        /// </summary>
        [SerializeField] private List<GameObject> m_Levels = new List<GameObject>();
        [SerializeField] private Animator m_lampAnimator;

        /// <summary>
        /// The active grade object; ChangeGrade swaps it.
        /// </summary>
        protected GameObject m_currentLevel;
        protected GameElementLamp m_LampModel;
        protected bool m_isLampInitialized;
        /// <summary>
        /// Upgrade tasks in hit order; TaskIsComplite runs whichever task is at the head.
        /// </summary>
        private Queue<UpgradeLampTask> m_waitUpgradeTasks;
        private List<MoveObjectFromLampTask> m_moveSunTasks;
        /// <summary>
        /// Counts hits received while m_waitMoveSuns is set; later upgrades past StartGrade pay it
        /// back one per hit.
        /// </summary>
        private short m_overflowLampUpgrades;
        /// <summary>
        /// Set when the model reaches ThirdGrade and cleared only by MoveIsStarted.
        /// </summary>
        private bool m_waitMoveSuns;


        public GameElementLamp LampModel
        {
            get { return m_LampModel; }
        }

        public int CountLevels
        {
            get { return m_Levels.Count; }
        }

        public Animator LampAnimator
        {
            get { return m_lampAnimator; }
        }

        public bool IsRunningUpgrade { get; set; }

        public List<MoveObjectFromLampTask> MoveSunsToGameElementsTasks
        {
            get { return m_moveSunTasks; }
        }

        public Queue<UpgradeLampTask> WaitUpgradeTasks
        {
            get { return m_waitUpgradeTasks; }
        }

        /// <summary>
        /// The grade shown by ChangeGrade; it is separate from the model's grade and has to be set
        /// before ChangeGrade runs.
        /// </summary>
        public LampGrades CurrentGrade { get; set; }

        public Int16 OverflowUpgrade
        {
            get { return m_overflowLampUpgrades; }
        }

        /// <summary>
        /// Проверяет нужно ли рассеивать голубые элементы.
        /// </summary>
        public bool IsNeedFlySuns
        {
            get
            {
                // Reads the model's grade, not this view's CurrentGrade.
                if (m_LampModel.CurrentGrade == LampGrades.ThirdGrade)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsNeedUpdate
        {
            get
            {
                // True while hits stored during the star wait have not yet been paid back.
                if (m_overflowLampUpgrades > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Handlers called by the matching finish methods below; each may be null.
        /// </summary>
        public Action OnUpgaredeAnimationFinishedAction { get; set; }
        public Action OnChargeAnimationFinishedAction { get; set; }
        public Action OnIdleAnimationFinishedAction { get; set; }
        public Action OnUpgradeFinished { get; set; }


        /// <summary>
        /// Очищает события анимации.<br />
        /// Это необходимо для корректной работы анимации при переходе с 0-го до 2-го уровня.
        /// </summary>
        public void SetOnAnimationsFinishedActionsNull()
        {
            // OnUpgradeFinished is cleared too, so a later ChangeGrade calls nothing until it is
            // set again.
            OnUpgaredeAnimationFinishedAction = null;
            OnChargeAnimationFinishedAction = null;
            OnIdleAnimationFinishedAction = null;
            OnUpgradeFinished = null;
        }


        /// <summary>
        /// Invokes the upgrade handler if one is set; with none set the call does nothing. The
        /// charge and idle methods below work the same way.
        /// </summary>
        public void OnUpgaredeAnimationFinished()
        {
            if (OnUpgaredeAnimationFinishedAction != null)
            {
                OnUpgaredeAnimationFinishedAction();
            }
        }


        public void OnChargeAnimationFinished()
        {
            if (OnChargeAnimationFinishedAction != null)
            {
                OnChargeAnimationFinishedAction();
            }
        }


        public void OnIdleAnimationFinished()
        {
            if (OnIdleAnimationFinishedAction != null)
            {
                OnIdleAnimationFinishedAction();
            }
        }


        /// <summary>
        /// Throws on a second call. Both model fields are set, and the grade object is picked by
        /// casting the model's grade to int (a value of 2 selects m_Levels[2]). All grade objects
        /// are then hidden and only that one is shown. The task collections are created here, so
        /// methods that use them need Initialize first.
        /// </summary>
        public virtual void Initialize(GameElementLamp lampModel)
        {
            if (m_isLampInitialized)
            {
                throw new InvalidOperationException("Невозможно повторно инициализировать лампу.");
            }

            m_ElementModel = lampModel;
            m_LampModel = lampModel;
            LampGrades currentGrade = lampModel.CurrentGrade;
            m_currentLevel = m_Levels[(int)currentGrade];
            m_moveSunTasks = new List<MoveObjectFromLampTask>();
            m_waitUpgradeTasks = new Queue<UpgradeLampTask>();

            foreach (var level in m_Levels)
            {
                level.SetActive(false);
            }

            m_currentLevel.SetActive(true);
            m_isLampInitialized = true;
        }


        /// <summary>
        /// Returns quietly once the lamp is initialised and throws otherwise; it does no other
        /// work.
        /// </summary>
        public void Start()
        {
            if (m_isLampInitialized)
            {
                return;
            }

            throw new InvalidOperationException(
                "Лампа не инициализированна. Перед началом работы с лампой, необходимо вызвать метод инициализации InitializeLamp иначе, дальнейшая работа с ней невозможна.");
        }


        public void ClearMoveSunsTasks()
        {
            m_moveSunTasks.Clear();
        }


        /// <summary>
        /// Ends the wait started at ThirdGrade, so the next TryKill upgrades again.
        /// </summary>
        public void MoveIsStarted()
        {
            m_waitMoveSuns = false;
        }


        /// <summary>
        /// While waiting for the stars to move, a hit does not upgrade. It runs an
        /// AutoMatchTouchTask at once, or adds it to the VisualState and suspends it, and raises
        /// the overflow count. Returns false in every case.
        /// </summary>
        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            if (m_waitMoveSuns)
            {
                var task = new AutoMatchTouchTask(this);

                if (killEnemyParams.VisualState == null)
                {
                    task.Run();
                }
                else
                {
                    killEnemyParams.VisualState.Tasks.Add(task);
                    task.Suspend();
                }

                m_overflowLampUpgrades = (short)(m_overflowLampUpgrades + 1);
                return false;
            }

            m_LampModel.Upgrade();

            // Example: with an overflow of 2, an upgrade that leaves the model above StartGrade
            // lowers it to 1, while one that leaves StartGrade keeps it at 2.
            if (m_LampModel.CurrentGrade != LampGrades.StartGrade && m_overflowLampUpgrades > 0)
            {
                m_overflowLampUpgrades = (short)(m_overflowLampUpgrades - 1);
            }

            if (m_LampModel.CurrentGrade == LampGrades.ThirdGrade)
            {
                m_waitMoveSuns = true;
            }

            // Each upgrade task goes both into the local queue and into TaskManager;
            // TaskIsComplite runs the queued ones in order.
            var task2 = new UpgradeLampTask(this);
            m_waitUpgradeTasks.Enqueue(task2);
            GameControllerBase.TaskManager.AddTask(task2);

            // With a VisualState the task is added to it and then suspended.
            if (killEnemyParams.VisualState != null)
            {
                killEnemyParams.VisualState.Tasks.Add(task2);
                task2.Suspend();
            }

            return false;
        }


        /// <summary>
        /// Выстреливает кольца по игровым элементам.
        /// </summary>
        /// <param name="onLightUpCompleted">Действие, которое необходимо выполнить, после рассеивания всех солнышек.</param>
        public void LightUpField(Action onLightUpCompleted = null)
        {
            // Получаем количество рассеиваемых элементов.
            int countLightStars = GameControllerBase.LampsController.LightStarsCount;

            // A non-positive star count throws before any element is touched.
            if (countLightStars <= 0)
            {
                throw new InvalidOperationException(
                    "Неверное количество рессеиваемых фонарём объектов. Значение должно быть больше нуля.");
            }

            // Получаем список элементов для рассеивания и задаём их в массив.
            List<GameElementBaseView> controledElements = GameControllerBase.GameFieldController.GetElementsForFlySuns();

            int elementsCount = controledElements.Count;

            if (controledElements == null)
            {
                throw new NullReferenceException(
                    "Список цветных элементов, для которых нужно произвести рассеивание, не может быть равен null.");
            }

            // With no elements to target, an error is logged and the completion callback still
            // runs, so callers continue without stars.
            if (elementsCount == 0)
            {
                Debug.LogError("There is no place to shoot, it is necessary to give to the game designers");
                if (onLightUpCompleted != null)
                {
                    onLightUpCompleted();
                }

                return;
            }

            // The star count is capped by the available elements; for example, 5 stars with 3
            // elements gives 3.
            if (elementsCount < countLightStars)
            {
                countLightStars = elementsCount;
            }

            GameElementBaseView[] elements = new GameElementBaseView[countLightStars];

            // Each pick is removed from the list and the count is lowered, so no element is chosen
            // twice; every picked element is marked highlighted.
            for (int index = 0; index < countLightStars; index++)
            {
                int indexElement = Rand.Logic.Next(0, elementsCount - 1);
                GameElementBaseView element = controledElements[indexElement];
                element.IsHighlighted = true;
                elements[index] = element;
                controledElements.RemoveAt(indexElement);
                elementsCount--;
            }

            // Создаём запрос на рассеивание объектов.
            var task = new MoveObjectFromLampTask(this, elements,
                elementView =>
                {
                    // Создаём объект рассеивания и задаём ему цель - элемент для полёта.
                    LightStarView lightUpObj = CreateLightUpObject(elementView);
                    elementView.LigthStartView = lightUpObj;
                },
                null);
            // The task is only stored in MoveSunsToGameElementsTasks here and is not added to
            // TaskManager; each target gets its light star from the callback passed above whenever
            // the task invokes it.
            m_moveSunTasks.Add(task);

            // The completion callback runs right after the task is stored; this method does not
            // wait for the stars to fly.
            if (onLightUpCompleted != null)
            {
                onLightUpCompleted();
            }
        }


        /// <summary>
        /// Switches the visible grade object to the one for CurrentGrade, creates an effect on the
        /// lamp, then calls OnUpgradeFinished if it is set.
        /// </summary>
        public void ChangeGrade()
        {
            if (m_Levels == null)
            {
                throw new NullReferenceException("Объект хранящий уровни лампы равен null.");
            }

            m_currentLevel.SetActive(false);
            m_currentLevel = m_Levels[(int)CurrentGrade];
            m_currentLevel.SetActive(true);
            GameControllerBase.EffectController.CreateEffect(this);

            if (OnUpgradeFinished != null)
            {
                OnUpgradeFinished();
            }
        }


        /// <summary>
        /// A direct touch passes no VisualState, so an upgrade task is not suspended and an
        /// AutoMatchTouchTask runs immediately.
        /// </summary>
        public override void Touch(TouchController.TouchParams touchParams)
        {
            TryKill(new CellView.KillEnemyParams
            {
                Row = touchParams.Row,
                Column = touchParams.Column,
                VisualState = null
            });
        }


        /// <summary>
        /// Drops the finished task only when it is at the head of the queue, then runs whichever
        /// task is now at the head. Example: with queue [A, B], finishing A removes A and runs B;
        /// if the finished task is not the head, nothing is removed and the head is run.
        /// </summary>
        public void TaskIsComplite(UpgradeLampTask finishedTask)
        {
            if (m_waitUpgradeTasks.Count > 0 && m_waitUpgradeTasks.Peek() == finishedTask)
            {
                m_waitUpgradeTasks.Dequeue();
            }

            if (m_waitUpgradeTasks.Count == 0)
            {
                return;
            }

            var task = m_waitUpgradeTasks.Peek();
            task?.Run();
        }


        /// <summary>
        /// Создаёт солнышки в лампе
        /// </summary>
        /// <param name="target"> Объект для которого создаётся солнышко.
        ///                       Возможно для Lightnings(бонусов) </param>
        private LightStarView CreateLightUpObject(GameElementBaseView target)
        {
            // A null target or a failed factory call throws before anything is attached.
            if (target == null)
            {
                throw new NullReferenceException(
                    "Элемент, к которому летит объект из фонаря, не может быть равен null.");
            }

            LightStarView lightStarView =
                GameControllerBase.GameObjectsFactory.CreateLightStarGameElement(transform.position);

            if (lightStarView == null)
            {
                throw new NullReferenceException("Не удалось создать солнышко");
            }

            // The model links the star view with its target.
            var lightStarModel = new LightStarModel();
            lightStarModel.Initialize(lightStarView, target);

            //Задаём позицию
            lightStarView.gameObject.transform.localPosition = target.gameObject.transform.localPosition;
            // The local position is copied from the target before reparenting; SetParent with one
            // argument then keeps the star's world position.
            lightStarView.transform.SetParent(target.transform);
            //Ставим объект как первый в иерархии, чтобы не заслонял элемент.
            lightStarView.transform.SetAsFirstSibling();
            //Устанавливаем, что у этого объекта летит вот это солнышко из фонаря.
            target.AddControlledMoveObject(lightStarView.gameObject);
            // The caller in LightUpField also stores this star on the target as its
            // LigthStartView.
            return lightStarView;
        }
    }
}
