/*
 * Shows a granite blocker whose hits lower its level down to Level1, with a separate touch path
 * that removes it at Level1. TryKill moves the level statistics to the new level and lowers the
 * model level. It clears the cell once Level1 is reached, queues a KillGraniteTask and registers
 * the view with the RecycleController. Touch accepts only color, small star, bomb and super star
 * touches on a Level1 granite, and removes it without going through TryKill.
 */
using UnityEngine;

namespace MatchGame
{
    public class GameElementGraniteView : GameElementBaseView
    {
        [Tooltip("Массив иконок уровней")]
        public GameObject[] m_levels;

        public GraniteModel GraniteModel 
        {
            get { return m_ElementModel as GraniteModel; }
        }

        /// <summary>
        /// With exactly two level objects, shows the second and hides the first when the component
        /// starts; any other count leaves them as they are.
        /// </summary>
        private void Start()
        {
            if(m_levels.Length != 2) {
                return;
            }

            m_levels[0].gameObject.SetActive(false);
            m_levels[1].gameObject.SetActive(true);
        }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            var granite = GraniteModel;

            // Level1 is the last level reachable through TryKill, which returns false there
            // without changing anything.
            if(granite.Level == GraniteModel.GraniteLevels.Level1) {
                return false;
            }

            //Удаляем статистику для предыдущего уровня
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(granite.Level);
            GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(key);
            GameControllerBase.GameFieldController.Stats.AddDestroyStat(key);

            //Опускаем уровень блокера
            granite.DropDownGraniteLevel();

            // A new level other than Level1 gets a fresh statistic entry; reaching Level1 adds
            // none and clears the cell below.
            if(granite.Level != GraniteModel.GraniteLevels.Level1)
            {
                //Добавляем статистику на обнуление для нового уровня
                key = GameFieldControllerStatsKeyGenerator.GenerateKey(granite.Level);
                GameControllerBase.GameFieldController.Stats.AddToStatistic(key);
            }

            //Создаем задачу для исчезновения предыдущего уровня
            if(m_killGameElementTask != null)
            {
                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
                m_killGameElementTask = null;
            }
            
            if(granite.Level == GraniteModel.GraniteLevels.Level1) {
                CellView cell = GameControllerBase.GameFieldController.GetCellView(killEnemyParams.Row, killEnemyParams.Column);
                cell.ElementView = null;
            }

            m_killGameElementTask = new KillGraniteTask(this, killEnemyParams);
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

            // Every hit that passes the Level1 check offers this view to the RecycleController
            // with its cell position.
            GameControllerBase.RecycleController.TryAddView(killEnemyParams.Row, killEnemyParams.Column, this);

            if(killEnemyParams.VisualState != null) {
                killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            // Returns false on every path.
            return false;
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            // Only color, small star, bomb bonus and super star touches can affect granite; every
            // other touch type returns here.
            if(touchParams.Type != TouchController.TouchType.TouchByColor6
                && touchParams.Type != TouchController.TouchType.TouchBySmallStar
                && touchParams.Type != TouchController.TouchType.TouchByBombBonus
                && touchParams.Type != TouchController.TouchType.TouchBySuperStar) {
                 return;
            }

            GraniteModel granite = m_ElementModel as GraniteModel;
            // Only a Level1 granite reacts; higher levels ignore even the accepted touch types.
            if(granite.Level != GraniteModel.GraniteLevels.Level1) {
                return;
            }

            CellView.KillEnemyParams killParams = new CellView.KillEnemyParams()
            {
                 Row = touchParams.Row,
                 Column = touchParams.Column,
                 VisualState = null,
            };

            // The Level1 statistic is deleted without adding a destroy stat, and the level is
            // lowered before the kill task is queued with a null visual state.
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(granite.Level);
            GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(key);
            granite.DropDownGraniteLevel();
            
            if(m_killGameElementTask != null)
			{
				GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
				m_killGameElementTask = null;
			}

            CellView cell = GameControllerBase.GameFieldController.GetCellView(killParams.Row, killParams.Column);
            cell.ElementView = null;

			m_killGameElementTask = new KillGraniteTask(this, killParams);
			GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);
        }

        /// <summary>
        /// Copies the first active level object under this view, or returns null when none is
        /// active.
        /// </summary>
        public override GameObject GetCopy()
        {
            foreach (GameObject level in m_levels)
            {
                if(level.activeSelf) {
                    return Instantiate(level, transform);
                }
            }

            return null;
        }
    }
}
