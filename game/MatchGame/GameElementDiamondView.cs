/*
 * Shows a diamond blocker with four level images and lowers its level on each hit until Level4,
 * after which further hits change nothing. Init and SetLevelBackground show only the image for the
 * model's level and make that image the background the base view works with. TryKill moves the
 * level statistics from the old level to the new one and lowers the model level. It clears the
 * cell's element view once Level4 is reached, then queues a KillDiamondTask, replacing any earlier
 * task.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameElementDiamondView : GameElementBaseView {

        [Tooltip("Массив иконок уровней")]
        [SerializeField]
        private GameObject[] _levels;

        public GameElementDiamond GameElementDiamond
        {
            get { return m_ElementModel as GameElementDiamond; }
        }

        public void Init() {
            SetLevelBackground(GameElementDiamond.Level);
        }

        /// <summary>
        /// Does nothing unless exactly four level objects are assigned; Level1 to Level4 map to
        /// indices 0 to 3, and None or any other value throws.
        /// </summary>
        public void SetLevelBackground(GameElementDiamond.DiamondLevels level) {
            if(_levels.Length != 4) {
                return;
            }

            OffAllLevels();
            switch (level) {
                case GameElementDiamond.DiamondLevels.Level1:
                    var imageObject = _levels[0].gameObject;
                    imageObject.SetActive(true);
                    SetNetBackground(imageObject);

                break;
                case GameElementDiamond.DiamondLevels.Level2:
                    imageObject = _levels[1].gameObject;
                    imageObject.SetActive(true);
                    SetNetBackground(imageObject);
                break;
                case GameElementDiamond.DiamondLevels.Level3:
                    imageObject = _levels[2].gameObject;
                    imageObject.SetActive(true);
                    SetNetBackground(imageObject);
                break;
                case GameElementDiamond.DiamondLevels.Level4:
                    imageObject = _levels[3].gameObject;
                    imageObject.SetActive(true);
                    SetNetBackground(imageObject);
                break;
                case GameElementDiamond.DiamondLevels.None:
                    throw new ArgumentOutOfRangeException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        } 

        /// <summary>
        /// Hides every level object so that only the one chosen afterwards is visible.
        /// </summary>
        private void OffAllLevels() {
            foreach(var level in _levels) {
                level.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// m_Background is replaced only when the level object carries an Image; otherwise the
        /// previous background is kept.
        /// </summary>
        private void SetNetBackground(GameObject imageObject)
        {
            var image = imageObject.GetComponent<Image>();

            if(image != null) {
                m_Background = image;
            }
        }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            // diamond and the GameElementDiamond property refer to the same model object, so the
            // later checks on diamond see the level after DropDownDiamondLevel.
            var diamond = GameElementDiamond;

            // Level4 is the final level: another hit leaves statistics, model and tasks unchanged
            // and returns false.
            if(GameElementDiamond.Level == GameElementDiamond.DiamondLevels.Level4) {
                return false;
            }

            //Удаляем статистику для предыдущего уровня
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(GameElementDiamond.Level);
            GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(key);
            GameControllerBase.GameFieldController.Stats.AddDestroyStat(key);

            //Опускаем уровень блокера
            GameElementDiamond.DropDownDiamondLevel();

            // A new level other than Level4 gets a fresh statistic entry; reaching Level4 adds
            // none.
            if(diamond.Level != GameElementDiamond.DiamondLevels.Level4) {
                //Добавляем статистику на обнуление для нового уровня
                key = GameFieldControllerStatsKeyGenerator.GenerateKey(GameElementDiamond.Level);
                GameControllerBase.GameFieldController.Stats.AddToStatistic(key);
            }

            //Создаем задачу для исчезновения предыдущего уровня
            if(m_killGameElementTask != null) {
                GameControllerBase.TaskManager.RemoveTask(m_killGameElementTask.ID);
                m_killGameElementTask = null;
            }

            // On reaching Level4 the cell stops referencing this view, while the KillDiamondTask
            // below is still queued for it.
            if(diamond.Level == GameElementDiamond.DiamondLevels.Level4) {
                CellView cell = GameControllerBase.GameFieldController.GetCellView(killEnemyParams.Row, killEnemyParams.Column);
                cell.ElementView = null;
            }

            m_killGameElementTask = new KillDiamondTask(this, GetGameElementStatisticKey());
            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

            if(killEnemyParams.VisualState != null) {
                killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
            }

            // Returns false even when the last level is reached; the cell is cleared above
            // instead.
            return false;
        }
    }
}
