/*
 * Shows a crowd blocker that opens in stages as it is hit and is removed together with the other
 * crowds once the shared CrowdController reports all of them hit. TryKill records the hit in the
 * field statistics, advances the model level and reports the removal to the CrowdController. When
 * that controller says every crowd is done, TryKill triggers the collective kill; otherwise it
 * queues an OpenCrowdTask that swaps the closed object for the open one. Kill queues the final
 * KillCrowdTask, and Touch routes taps into TryKill.
 */
using UnityEngine;

namespace MatchGame
{
    public class GameElementCrowdView : GameElementBaseView
    {
        [SerializeField]
        [Tooltip("This game object disable after activate box")]
        private GameObject _closeCrowdObject;

        [SerializeField]
        [Tooltip("This game object activate after activate box")]
        private GameObject _openCrowdObject;

	    public GameElementCrowd CrowdModel
        {
            get { return m_ElementModel as GameElementCrowd; }
        }

        /// <summary>
        /// When set, the OpenCrowdTask start handler leaves the closed and open objects untouched,
        /// so a kill animation that has already begun is not overwritten.
        /// </summary>
        public bool IsStartKillAnimation { get; set; }

        public override bool TryKill(CellView.KillEnemyParams killEnemyParams)
        {
            if(CrowdModel.Level == GameElementCrowd.CrowdLevels.Level_Destroy) {
                return false;
            }

            // The key is built before ChangeCrowdLevel, so the entry for the level being left is
            // removed from the statistics and counted as destroyed.
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(CrowdModel.Level);
            GameControllerBase.GameFieldController.Stats.DeleteFromStatistic(key);
            GameControllerBase.GameFieldController.Stats.AddDestroyStat(key);

            CrowdModel.ChangeCrowdLevel();

            CrowdController crowdController = GameControllerBase.CrowdController;
            crowdController.AddRemovedCrowd();

            // Once the controller has counted every crowd as removed, the kill parameters go to
            // KIllAllCrowd and no OpenCrowdTask is created for this view.
            if(crowdController.IsAllCrowdsKilled)
            {
				CrowdController.KIllAllCrowd(killEnemyParams);
            }
            else
            {
                m_killGameElementTask = new OpenCrowdTask(this);

                m_killGameElementTask.OnTaskStart += () =>
                {
                    if(IsStartKillAnimation) {
                        return;
                    }

                    _closeCrowdObject.SetActive(false);
                    _openCrowdObject.SetActive(true);
                };

                GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

                if(killEnemyParams.VisualState != null) {
                    killEnemyParams.VisualState.Tasks.Add(m_killGameElementTask);
                }
            }

            // Returns false on every path, including the one that triggers KIllAllCrowd.
            return false;
        }

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            CrowdModel.ChangeCrowdLevel();

            // Unlike TryKill, the level changes first here, so the destroy stat is recorded under
            // the key of the new level.
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(CrowdModel.Level);
            GameControllerBase.GameFieldController.Stats.AddDestroyStat(key);

            m_killGameElementTask = new KillCrowdTask(this);

            GameControllerBase.TaskManager.AddTask(m_killGameElementTask, false);

            if(killParams.VisualState != null) {
                killParams.VisualState.Tasks.Add(m_killGameElementTask);
            }
        }

        public override void Touch(TouchController.TouchParams touchParams)
        {
            // VisualState is left unset, so TryKill queues its task without adding it to any
            // visual state task list.
            CellView.KillEnemyParams killParams = new CellView.KillEnemyParams()
            {
                 Column = touchParams.Column,
                 Row = touchParams.Row,
            };

            TryKill(killParams);
        }
    }
}
