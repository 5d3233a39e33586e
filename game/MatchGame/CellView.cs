/*
 * Field cell view that turns pointer input into selection, long-press and swap requests, and
 * destroys its element and carpet. Destruction builds KillEnemyParams. When states are saved, the
 * resulting tasks collect in a VisualState queued on the cell, with any carpet task moved to the
 * end. PlayVisualStates moves queued states into a playing list and resumes their suspended tasks
 * one state at a time. When every task of a state completes, that state is dropped and the next
 * one starts. StopPlayingVisualStates returns the playing states to the queue.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MatchGame
{
    /// <summary>
    /// Скриптовая ячейка на поле
    /// </summary>
    public class CellView : CellViewBase, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// Параметры для уничтожения ячейки/элементов/ковра
        /// </summary>
        public struct KillEnemyParams
        {
            /// <summary>
            /// Row and column are copied from the cell model. VisualState is null unless the caller
            /// asked to save visual states, and a carpet that gets a non-null state suspends its
            /// kill task and adds it there instead of letting it run at once.
            /// </summary>
            public int Row;
            public int Column;
            public VisualState VisualState;
        }
        //временная переменная для определения долгого тапа на ячейку
        private float _tapTimer = 0.15f;
        //значение для понимания, что тап на ячейке - долгий
        private bool _longTap;
        //список визульных состояний ячейки
        private List<VisualState> m_visualStates = new List<VisualState>();
        //список проигрываемых визульных состояний ячейки
        private List<VisualState> m_playingVisualStates = new List<VisualState>();
        /// <summary>
        /// Пул задач визуального состояния прилепленных задач
        /// </summary>
        private List<TaskBase> _otherTasks = new List<TaskBase>();
        //переменная для определения в данный момент проигрываются ли визульные состояния ячейки
        private bool m_isPlaying;
        //нужно ли остановить проигрывание визульных состояний
        private bool m_isNeedToStop;
        //фон ячейки
        private Image m_background;

        /// <summary>
        /// Когда выбирают ячейку
        /// </summary>
        public void OnSelect()
        {
            Debug.Log(string.Format("Cell: {0} celected", name));
            if (CellModel.IsHole()) return;
            GameControllerBase.SelectElementController.Select(this);
        }
        
        /// <summary>
        /// Фон ячейки
        /// </summary>
        public Image Background {
            get 
            {
                // The Image is looked up on first access and then cached.
                if (m_background == null)
                {
                    m_background = GetComponent<Image>();
                }
                return  m_background;
            }
        }

        /// <summary>
        /// Список визуальных состояний
        /// </summary>
        public List<VisualState> VisualStates
        {
            get
            {
                return m_visualStates;
            }
        }

        /// <summary>
        /// Список проигрываемых визуальных состояний
        /// </summary>
        public List<VisualState> PlayingVisualStates
        {
            get
            {
                return m_playingVisualStates;
            }
        }

        /// <summary>
        /// Значение для понимания, что в данный момент проигрываются эффекты
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return m_isPlaying;
            }
        }

        /// <summary>
        /// Проверка
        /// </summary>
        public bool CheckingTasksInVisualState<T>(T task) where T : TaskBase
        {
            // A task is suspended and parked in the first queued state only when such a state
            // exists. With no state, the task is left untouched and false tells the caller so.
            if (VisualStates != null && VisualStates.Count > 0)
            {
                task.Suspend();
                VisualStates[0].Tasks.Add(task);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Добавить задачу в визуальное состояние Элемента
        /// </summary>
        public void AddOtherTasks<T>(T task) where T : TaskBase
        {
            // Tasks wait here, suspended, until TasksInVisual moves them into the first visual
            // state.
            task.Suspend();
            _otherTasks.Add(task);
        }

        /// <summary>
        /// Передать все задачи ожидающие нулевого визуального состояния
        /// </summary>
        public void TasksInVisual()
        {
            // A new empty state is created only when tasks are waiting and no state can receive
            // them, so an empty waiting list never adds a state.
            if (VisualStates.Count == 0 && _otherTasks.Count > 0)
            {
                VisualStates.Add(new VisualState());
            }

            for (int i = 0; i < _otherTasks.Count; i++)
            {
                VisualStates[0].Tasks.Add(_otherTasks[i]);
            }

            _otherTasks.Clear();
        }

        /// <summary>
        /// Очистить ячейку
        /// </summary>
        /// <param name="isSaveVisualStates"> Сохранить запускную задачу? </param>
        public void EmptyCell(bool isSaveVisualStates = false)
        {
            if (CellModel.IsHole()) return;

            // With isSaveVisualStates, a fresh state is queued before any kill so that kill tasks
            // can go into it. It is removed again at the end if nothing was added.
            VisualState visualState = null;
            if (isSaveVisualStates)
            {
                visualState = new VisualState();
                m_visualStates.Add(visualState);
            }

            var killParams = new KillEnemyParams
            {
                Column = CellModel.m_column,
                Row = CellModel.m_row,
                VisualState = visualState
            };

            if (!IsCellEmpty)
            {
                GameElementBaseView killElement = ElementView;

                // The element decides whether this hit destroys it. Only then is the carpet under
                // it also hit, the cell unlinked before Kill runs, and the element's kill task
                // queued in the saved state.
                if (ElementView.TryKill(killParams))
                {
                    if (IsCellHasCarpet())
                    {
                        TryKillCarpet(killParams);
                    }

                    ElementView = null;
                    killElement.Kill(killParams);

                    if (visualState != null)
                    {
                        visualState.Tasks.Add(killElement.KillTask);
                        // killParams.VisualState is the same object as visualState. The carpet
                        // task was added during TryKillCarpet, before the element's kill task, so
                        // it is moved behind it: [carpet, elementKill] becomes [elementKill,
                        // carpet].
                        SetCarpetTaskLastInVisualState(killParams.VisualState);
                    }
                }
                else if (killElement != null && killElement.ElementModel != null &&
                         killElement.ElementModel.CanDestroyElementUnder() && IsCellHasCarpet())
                {
                    // A surviving element whose model lets hits reach what lies under it still
                    // damages the carpet.
                    TryKillCarpet(killParams);

                    if (visualState != null)
                    {
                        SetCarpetTaskLastInVisualState(killParams.VisualState);
                    }
                }
            }
            else
            {
                // An empty cell without a carpet has nothing to hit, so it drops the saved state
                // if that state is still empty and returns.
                if (!IsCellHasCarpet())
                {
                    if (visualState != null && visualState.Tasks.Count == 0) m_visualStates.Remove(visualState);
                    return;
                }

                TryKillCarpet(killParams);
                if (visualState != null)
                {
                    SetCarpetTaskLastInVisualState(killParams.VisualState);
                }
            }

            // Drops the saved state if no task was queued, so empty states never wait in the
            // queue.
            if (visualState != null && visualState.Tasks.Count == 0) m_visualStates.Remove(visualState);
        }

        /// <summary>
        /// Задача по уничтожению ковра должна быть последней в визуальном состоянии
        /// </summary>
        private void SetCarpetTaskLastInVisualState(VisualState visualState)
        {
            List<TaskBase> listTask = visualState.Tasks;

            // A lone carpet task is already last.
            if (listTask.Count == 1 && listTask[0] is KillCarpetTask)
            {
                return;
            }

            TaskBase foundTask = listTask.Find(task => task is KillCarpetTask);

            // Find returns null when the state holds no carpet task, and then the order is left as
            // it is.
            if ((foundTask as KillCarpetTask) == null)
            {
                return;
            }

            listTask.Remove(foundTask);
            // Inserting at Count appends, so the carpet task runs after every other task of the
            // state.
            listTask.Insert(listTask.Count, foundTask);
        }

        /// <summary>
        /// Попробовать попросить ковер уничтожиться
        /// </summary>
        public void TryKillCarpet(KillEnemyParams killEnemyParams)
        {
            // The carpet link is cleared only when the carpet reports it has reached its kill
            // state. A carpet that was only downgraded stays in the cell.
            if (CarpetView.TryKill(killEnemyParams))
            {
                CarpetView = null;
            }
        }

        /// <summary>
        /// Принудительно убрать элемент из ячейки
        /// </summary>
        /// <param name="forceKill">переложить отдельно за сэкономленных 1-3 вызова ремува</param>
        public void ForceCleanElementInCell(bool forceKill = true)
        {
            // Holes and empty cells are left alone.
            if (CellModel.IsHole() || IsCellEmpty) return;

            GameElementBaseView killElement = ElementView;

            ElementView = null;
            // The element is handed to the recycle controller at this cell's coordinates and
            // unlinked without any visual state or carpet hit. ForceKill runs only when forceKill
            // is true.
            GameControllerBase.RecycleController.TryAddView(
                m_CellModel.m_row,
                m_CellModel.m_column,
                killElement);

            if (forceKill)
            {
                killElement.ForceKill();
            }
        }

        //метод разрушения ячейки бомбой
        public void BombEmptyCell(bool isSaveVisualStates = false)
        {
            // Same saved-state setup as EmptyCell, followed by a branch chosen by the kind of
            // element in the cell.
            VisualState visualState = null;
            if (isSaveVisualStates)
            {
                visualState = new VisualState();
                m_visualStates.Add(visualState);
            }

            var killParams = new KillEnemyParams
            {
                Column = CellModel.m_column,
                Row = CellModel.m_row,
                VisualState = visualState
            };

            // Sand-banks, boxes, secret boxes, sand and guns only get TryKill and return at once.
            // Their own views handle the result, the cell keeps its element link, and the carpet
            // is not hit.
            if (Common.IsSandBankInCell(this))
            {
                ElementView.TryKill(killParams);
                return;
            }

            if (Common.IsBoxInCell(this) || Common.IsSecretBoxInCell(this))
            {
                ElementView.TryKill(killParams);
                return;
            }

            if (Common.IsSandInCell(this))
            {
                ElementView.TryKill(killParams);
                return;
            }

            // Ice is killed through its view only when TryKill reports it destroyed. The branch
            // returns before the carpet is hit.
            if (Common.IsIceInCell(this))
            {
                if (ElementView.TryKill(killParams))
                {
                    ElementView.Kill(killParams);
                }
                return;
            }

            if (Common.IsGunInCell(this))
            {
                ElementView.TryKill(killParams);
                return;
            }
            
            if (Common.IsPearlBankInCell(this))
            {
                // Pearl banks follow the same rule as ice: Kill runs only after TryKill agrees,
                // and the carpet is not reached.
                if (ElementView.TryKill(killParams))
                {
                    ElementView.Kill(killParams);
                }
                return;
            }

            // From here on, the carpet is hit before the element. Lamps, flowers, crowd elements
            // and plain elements therefore all damage the carpet under them.
            if (IsCellHasCarpet())
            {
                if (CarpetView.TryKill(killParams))
                {
                    CarpetView = null;
                }
            }

            //molnya
            if (Common.IsLampInCell(this))
            {
                // The lamp's kill task goes into the saved state whatever TryKill returns, and the
                // lamp stays linked to the cell.
                ElementView.TryKill(killParams);
                if (visualState != null)
                {
                    visualState.Tasks.Add(ElementView.KillTask);
                }

                return;
            }

            if (Common.IsFlowerInCell(this))
            {
                // A flower is killed and unlinked only when TryKill reports it destroyed.
                if (ElementView.TryKill(killParams))
                {
                    ElementView.Kill(killParams);
                    ElementView = null;
                }

                return;
            }

            if (Common.IsCrowdElementInCell(this))
            {
                ElementView.TryKill(killParams);
                return;
            }

            if (!IsCellEmpty)
            {
                // A plain element is handed to the recycle controller, unlinked and killed, and
                // its kill task is queued. The carpet task added above is then moved behind it.
                GameElementBaseView killElement = ElementView;

                GameControllerBase.RecycleController
                    .TryAddView(killParams.Row, killParams.Column, ElementView);
                ElementView = null;
                killElement.Kill(killParams);

                if (visualState != null)
                {
                    visualState.Tasks.Add(killElement.KillTask);
                    SetCarpetTaskLastInVisualState(killParams.VisualState);
                }
            }

            if (visualState != null && visualState.Tasks.Count == 0) m_visualStates.Remove(visualState);
        }

        /// <summary>
        /// Когда по ячейке перестают кликать
        /// </summary>
        public void OnDeselect()
        {
            if (CellModel.IsHole()) return;
            GameControllerBase.SelectElementController.Deselect();
            Debug.Log(string.Format("Cell: {0} deselected", name));
        }

        /// <summary>
        /// Инициировать эффект 'шейк' в дополнении к свапу элементов.
        /// Используется когда необходимо инициировать 'шейк' не только для свапнувшихся элементов.
        /// Например, прилипший, лампа, бонус "звезда" и т.д.
        /// </summary>
        /// <param name="other">Ячейка с которой происходит свап.</param>
        /// <param name="swapType">Тип свапа учитывающего 'шейк' для обоих элементов.</param>
        /// <param name="shakeType">Тип эффекта 'шейк'.</param>
        /// <param name="onSwapCompleted">Событие вызываемое после свапа элементов.</param>
        public void Swap(CellView other, SwapWithShakeType swapType, ShakeType shakeType, Action onSwapCompleted)
        {
            // This cell must hold an element, while the other may be empty. Elastic motion stops
            // on both elements, and this one switches to the default move preset before any
            // movement task is added.
            ElementView.StopElasticMove(true);
            ElementView.SwitchMovePreset("default");
            if (!other.IsCellEmpty) other.ElementView.StopElasticMove(true);

            var swapEffect = GameControllerBase.EffectManager.GetEffect<SwapEffect>();

            CurveMoveLocalEffectActionSettings curveSettings = null;
            // Default uses the swap effect's start settings and Inert uses its end settings. Any
            // other value throws.
            switch (shakeType)
            {
                case ShakeType.Default:
                    curveSettings = swapEffect.m_startMoveSettings;
                    break;
                case ShakeType.Inert:
                    curveSettings = swapEffect.m_endMoveSettings;
                    break;
                default:
                    throw new NullReferenceException("Неизвестный тип эффекта 'шейк'.");
            }

            switch (swapType)
            {
                // ShakeFirst queues the shake task and passes the plain swap to ProcessTask as its
                // follow-up action. SwapFirst swaps first, then shakes, then restarts elastic
                // motion and calls onSwapCompleted.
                case SwapWithShakeType.ShakeFirst:
                    GameControllerBase.TaskManager.AddTask(CreateShakeTask(this, other, curveSettings), false);
                    GameControllerBase.TaskManager.ProcessTask(() => Swap(other, onSwapCompleted));
                    break;
                case SwapWithShakeType.SwapFirst:
                    Swap(other, () =>
                    {
                        GameControllerBase.TaskManager.AddTask(CreateShakeTask(this, other, curveSettings), false);
                        GameControllerBase.TaskManager.ProcessTask(() =>
                        {
                            if (!IsCellEmpty) ElementView.StartElasticMove();
                            if (!other.IsCellEmpty) other.ElementView.StartElasticMove();
                            onSwapCompleted();
                        });
                    });
                    break;
                default:
                    throw new NullReferenceException("Неизвестный тип свапа учитывающего 'шейк'");

            }
        }

        /// <summary>
        /// Свапнуть элементы с ячейкой который уже атакован на ней
        /// </summary>
        /// <param name="other">Ячейка с которой свапаем элементы</param>
        /// <param name="onSwapCompleted">Ожидающие действия после свапа</param>
        public void Swap(
            CellView other,
            Action onSwapCompleted)
        {
            // An element moves to the empty cell's position when one side is empty. Otherwise both
            // elements exchange places.
            if (other.IsCellEmpty)
            {
                GameControllerBase.TaskManager.AddTask(
                    new SwapGameElementsTask(
                        ElementView,
                        other.transform.position), false);
            }
            else if (IsCellEmpty)
            {
                GameControllerBase.TaskManager.AddTask(
                    new SwapGameElementsTask(
                        other.ElementView,
                        transform.position), false);
            }
            else
            {
                GameControllerBase.TaskManager.AddTask(
                    new SwapGameElementsTask(
                        ElementView,
                        other.ElementView), false);
            }

            // The element links are exchanged right away, before the movement tasks finish, so
            // each cell already reports its new element while the animation runs.
            GameElementBaseView tmpView = ElementView;
            ElementView = other.ElementView;
            other.ElementView = tmpView;

            // Elastic motion restarts and the callback runs only in ProcessTask's follow-up
            // action, after the queued movement.
            GameControllerBase.TaskManager.ProcessTask(() =>
            {
                if (!IsCellEmpty) ElementView.StartElasticMove();
                if (!other.IsCellEmpty) other.ElementView.StartElasticMove();

                Debug.Log("Swap completed");
                onSwapCompleted();
            });
        }

        /// <summary>
        /// создаем шейк на клетку после свапа.
        /// </summary>
        /// <param name="firstCell">клетка, инициирующая шейк.</param>
        /// <param name="secondCell">вторая клетка.</param>
        /// <param name="settings">настройки движения шейка.</param>
        /// <returns>Задача шейка</returns>
        private ShakeGameElementsTask CreateShakeTask(
            CellView firstCell,
            CellView secondCell,
            CurveMoveLocalEffectActionSettings settings)
        {
            // A null first cell throws. The constructor is chosen the same way as in the plain
            // Swap: an element moves toward an empty cell's position, or two elements face each
            // other.
            if (firstCell == null)
            {
                throw new NullReferenceException
                    ("Элемент ячейки иницирующей эффект 'шейк' не может быть null.");
            }

            ShakeGameElementsTask shakeTask;

            if (secondCell.IsCellEmpty)
            {
                shakeTask = new ShakeGameElementsTask(
                    firstCell.ElementView,
                    secondCell.transform.position,
                    settings);
            }
            else if (firstCell.IsCellEmpty)
            {
                shakeTask = new ShakeGameElementsTask(
                    secondCell.ElementView,
                    firstCell.transform.position,
                    settings);
            }
            else
            {
                shakeTask = new ShakeGameElementsTask(
                    firstCell.ElementView,
                    secondCell.ElementView,
                    settings);
            }

            return shakeTask;
        }

        private void FixedUpdate()
        {
            // Runs only while a press is held and MatchLogic is not active. The timer resets after
            // each CreateSuperArea call, so a 0.4 s hold calls it near 0.15 s and 0.30 s.
            if (!_longTap || MatchLogic.Instance.IsActive) return;
            _tapTimer -= Time.deltaTime;
            if (_tapTimer > 0)
            {
                return;
            }
            GameControllerBase.SelectElementController.CreateSuperArea(this);
            _tapTimer = .15f;
        }

        /// <summary>
        /// При клике на ячейку
        /// </summary>
        /// <param name="eventData">Данные о клике</param>
        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses on holes, on empty cells or on elements that cannot be selected start no
            // long press and select nothing.
            if (CellModel.IsHole() || IsCellEmpty) return;

            if (!ElementView.ElementModel.CanSelectable()) return;

            _longTap = true;
            _tapTimer = .15f;

            GameControllerBase.SelectElementController.ClearSuperArea(this);
            GameControllerBase.SwapElementsController.SelectedCell = this;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Release always ends the long press, even over holes or empty cells. The selection is
            // cleared only for cells holding an element.
            _longTap = false;
            _tapTimer = .15f;
            if (CellModel.IsHole() || IsCellEmpty) return;

            GameControllerBase.SelectElementController.ClearSuperArea(this);
            GameControllerBase.SwapElementsController.SelectedCell = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click on a hole cancels the pending click instead of being detected.
            if (CellModel.IsHole())
            {
                GameControllerBase.SwapElementsController.CancelClick();
                return;
            }

            GameControllerBase.SwapElementsController.DetectClick(this);
        }

        /// <summary>
        /// Проиграть визуальные состояния
        /// </summary>
        /// <param name="isOneByOne">Проигрывать только одно состояние?</param>
        public void PlayVisualStates(bool isOneByOne = true)
        {
            // With isOneByOne only the oldest queued state moves to the playing list; otherwise
            // all queued states move. For example, a queue [A,B,C] played one by one gives playing
            // [A] and leaves the queue [B,C].
            if (m_visualStates.Count == 0) { return; }

            if (isOneByOne)
            {
                m_playingVisualStates.Add(m_visualStates[0]);
                m_visualStates.RemoveAt(0);
            }
            else
            {
                m_playingVisualStates.AddRange(m_visualStates);
                m_visualStates.Clear();
            }
            // While playback runs, the moved states wait behind the current one. Otherwise the
            // first playing state starts now.
            if (m_isPlaying) { return; }

            m_isPlaying = true;
            StartPlayingVisualState(m_playingVisualStates[0]);
        }

        /// <summary>
        /// Остановить проигрывание визуальных состояний
        /// </summary>
        public void StopPlayingVisualStates()
        {
            if (!m_isPlaying) { return; }

            // m_isNeedToStop makes the next task-completion callback return without touching the
            // lists. The playing states go back after the queued ones.
            m_isNeedToStop = true;
            m_isPlaying = false;
            m_visualStates.AddRange(m_playingVisualStates);
            m_playingVisualStates.Clear();
        }

        /// <summary>
        /// Проигрывание визуального состояния
        /// </summary>
        /// <param name="visualState">Визуальное состояние для проигрывания</param>
        private void StartPlayingVisualState(VisualState visualState)
        {
            List<TaskBase> tasks = visualState.Tasks;

            //запуск действий визуального состояния

            for (int i = 0; i < tasks.Count; i++)
            {
                TaskBase task = tasks[i];
                // Only suspended tasks are handled: each gets a completion callback and is
                // resumed. When the state's task list becomes empty, the state leaves the playing
                // list and the next one starts.
                if (task != null && task.IsTaskOnPause)
                {
                    task.OnTaskCompleted += () =>
                    {
                        // A pending stop swallows exactly one completion and then clears the flag.
                        if (m_isNeedToStop)
                        {
                            m_isNeedToStop = false;
                            return;
                        }

                        visualState.Tasks.Remove(task);
                        i--;
                        if (visualState.Tasks.Count == 0)
                        {
                            m_playingVisualStates.Remove(visualState);
                            PlayNextVisualState();
                        }
                    };

                    task.Resume();
                }
            }
        }

        /// <summary>
        /// Проиграть следующее визуальное состояние
        /// </summary>
        private void PlayNextVisualState()
        {
            // An empty playing list ends playback, so the next PlayVisualStates call starts it
            // again.
            if (m_playingVisualStates.Count == 0)
            {
                m_isPlaying = false;
                return;
            }

            StartPlayingVisualState(m_playingVisualStates[0]);
        }
    }
}
