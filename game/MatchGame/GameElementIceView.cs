/*
 * Shows an ice block that encloses another element in a board cell and breaks one level at a time.
 * ControlObject takes over a cell: the ice becomes the cell's view, the old element view is
 * reparented under the ice, and its match color is copied to the IceModel. Each TryKill lowers the
 * ice level, updates the level statistics and replaces any pending task with a new
 * DowngradeIceTask. Once the level reaches Kill, ReleaseObject gives the cell back to the enclosed
 * element, which stays hidden until that task starts. ControlObject must therefore run before a
 * hit brings the ice to Kill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameElementIceView : GameElementBaseView
    {
        //===
        //=== Поля
        //===

        [Tooltip("Массив иконок уровней")]
        public Image[] m_levels;

        /// <summary>
        /// Parent for the enclosed element while it is captured, and for its copy after release.
        /// </summary>
        [Tooltip("Root для view элемента")]
        public GameObject m_viewRoot;

        //===
        //=== Переменные
        //===

        private GameElementBaseView m_controlledObject;
        /// <summary>
        /// The enclosed element's original parent, saved by ControlObject and restored on release.
        /// </summary>
        private Transform m_controlledObjectRoot;
        /// <summary>
        /// The element handed back to the cell when the ice reaches Kill.
        /// </summary>
        private GameElementBaseView m_spawnedElement;


        //===
        //=== Свойства
        //===

        public IceModel IceModel
        {
            get
            {
                return ElementModel as IceModel;
            }
        }

        public GameElementBaseView SpawnedElement
        {
            get
            {
                return m_spawnedElement;
            }
        }


        //===
        //=== Методы
        //===

        public GameElementBaseView GetControlledObject()
        {
            return m_controlledObject;
        }
        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            //Узнаем количество льда в объекте
            var recycle = GameControllerBase.RecycleController;
            var ice = m_ElementModel as IceModel;

            //Уровни льда
            IceModel.IceLevels lastLevel = ice.Level;

            //Добавить в статистику для длинных баннеров
            if (lastLevel != IceModel.IceLevels.Kill)
            {
                // The key for the current level is removed from the statistic and counted as
                // destroyed; after the drop, the key generated from the new level is added back.
                string key = GameFieldControllerStatsKeyGenerator.GenerateKey(ice.Level);
                GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(key, false);
                GameControllerBase.GameFieldController.Stats.AddDestroyStat(key);
            }

            //Уменьшаем уровень льда
            if (ice.Level == IceModel.IceLevels.Level1 ||
                ice.Level == IceModel.IceLevels.Level2)
            {
                ice.DropDownLevel();
            }

            //Добавить в статистику для длинных баннеров
            if (lastLevel != IceModel.IceLevels.Kill)
            {
                string key = GameFieldControllerStatsKeyGenerator.GenerateKey(ice.Level);
                GameControllerBase.GameFieldController.Stats.AddToStatistic(key);
            }

            // Only one downgrade task is kept: the previous one is removed from TaskManager by its
            // ID before the new one is created.
            if (m_killGameElementTask != null)
            {
                //Удаление таски так как Statefull
                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
                m_killGameElementTask = null;
            }

            //Создаем таск на Downgrade льда
            var task = new DowngradeIceTask(this, killEnemyParams);

            // On reaching Kill, a copy of the released element is left under the ice root, and the
            // real element goes back to its original parent, inactive until the task starts, when
            // it reappears and begins its elastic move.
            if (ice.Level == IceModel.IceLevels.Kill)
            {
                //Запоминаем какой объект мы контролируем и удаляем у него view
                m_spawnedElement = ReleaseObject(killEnemyParams);
                var elementView = m_spawnedElement.GetCopy();

                if (elementView != null)
                {
                    elementView.transform.SetParent(m_viewRoot.transform);
                }

                m_spawnedElement.transform.SetParent(m_controlledObjectRoot);
                m_spawnedElement.gameObject.SetActive(false);

                //Выбрасываем глазик когда пропали все льды
                task.OnTaskStarted = () =>
                {
                    m_spawnedElement.gameObject.SetActive(true);
                    m_spawnedElement.StartElasticMove();
                };
            }

            //Добавление лучей и блоков льда в логику
            m_killGameElementTask = task;

            //Добавление лед для обработки лучей
            recycle.TryAddView(killEnemyParams.Row, killEnemyParams.Column, this);
            // The ice is registered with the recycle controller at its cell before the task is
            // queued; the task also joins the VisualState list when one is given, without being
            // suspended.
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask);

            //Добавление лучей и блоков льда в логику VisualState
            if (killEnemyParams.VisualState != null)
            {
                killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
            }
            // Returns false on every hit, including the one that reaches Kill.
            return false;
        }
        /// <summary>
        /// Does nothing; the ice is broken only through TryKill.
        /// </summary>
        public override void Kill(CellView.KillEnemyParams killParams)
        {
        }

        /// <summary>
        /// Перемещение контроллируемого объекта во внутрь льда
        /// </summary>
        public void ControlObject(GameObjectsFactory.IceDescription descr)
        {
            // The cell comes from the description's row and column; a missing or empty cell leaves
            // the ice with no enclosed element and its icons unset.
            CellView cell = GameControllerBase.GameFieldController.GetCellView(descr.m_row, descr.m_column);

            //Если ячейка равна null выходим
            if (cell == null)
            {
                return;
            }

            //Выходим если ячейка пустая
            if (cell.IsCellEmpty == true)
            {
                return;
            }

            //Запомниаем цвет контрилируемого объекта
            IceModel.ControlColor = cell.ElementView.ElementModel.GetColorForMatch();

            //Запоминаем какой объект мы контролируем и удаляем у него view
            GameElementBaseView restoreElementView = cell.ElementView;
            // The ice takes the element's place in the cell before the element's parent is saved
            // and the element is moved under the ice root.
            cell.ElementView = this;
            m_controlledObjectRoot = restoreElementView.transform.parent;
            restoreElementView.transform.SetParent(m_viewRoot.transform);
            m_controlledObject = restoreElementView;

            //Остановить и плавное исчезновение айдла
            m_controlledObject.StopElasticMove(true);

            //Вернуть view объекту
            m_controlledObject.OnObjectAcquired();

            // Init shows the icon for the current level only after the element has been captured.
            Init();
        }
        /// <summary>
        /// Puts the enclosed element back as the cell's view, passes it the row and column, and
        /// moves it to the ice's world position; the returned view is that element.
        /// </summary>
        public GameElementBaseView ReleaseObject(CellView.KillEnemyParams killParams)
        {
            //Выпускаем на волю контролируемый объект
            CellView cell = GameControllerBase.GameFieldController.GetCellView(killParams.Row, killParams.Column);
            cell.ElementView = m_controlledObject;
            m_controlledObject.OnObjectReleased(killParams.Row, killParams.Column);
            m_controlledObject.transform.position = transform.position;

            return cell.ElementView;
        }

        /// <summary>
        /// Levels other than Level1 and Level2 leave the icons unchanged.
        /// </summary>
        private void Init()
        {
            var ice = m_ElementModel as IceModel;
            if (ice.Level == IceModel.IceLevels.Level1)
            {
                m_levels[0].gameObject.SetActive(true);
                m_levels[1].gameObject.SetActive(false);
            }
            else if (ice.Level == IceModel.IceLevels.Level2)
            {
                m_levels[0].gameObject.SetActive(false);
                m_levels[1].gameObject.SetActive(true);
            }
        }
    }
}
