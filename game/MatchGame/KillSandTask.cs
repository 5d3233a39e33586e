/*
 * Removes a sand element synchronously when run. The sand controller drops it, an effect is
 * spawned from the view, the model is detached, the object destroyed, and both target states are
 * updated under the statistic key given at construction. Clearing _sandView after destruction
 * makes a repeated Run take the early completion branch. Completion sets the flag, raises
 * OnTaskCompleted and notifies the task manager.
 */
using UnityEngine;
using Adapters;

namespace MatchGame
{
    /// <summary>
    /// Таска на уничтожение элемента с песком
    /// </summary>
    public class KillSandTask : KillGameElementTask
    {
        private GameElementSandView _sandView;

        private string _statisticKey;

        public KillSandTask(GameElementSandView sandView, string statisticKey)
        {
            _sandView = sandView;
            _statisticKey = statisticKey;
        }

        public override void Run()
        {
            if (m_taskOnPause)
                return;

            if (_sandView == null)
            {
                TaskCompeleted();
                return;
            }

            GameControllerBase.SandController.RemoveSand(_sandView);
            GameControllerBase.EffectController.CreateEffect(_sandView);
            _sandView.ElementModel = null;
            GameObject.Destroy(_sandView.gameObject);
            SoundsAdapter.PlaySound("sand down");
            _sandView = null;

            // Logic targets are updated before view targets for the same key, after the sand view
            // is gone.
            GameControllerBase.TargetController.UpdateLogicStateTargets(_statisticKey);
            GameControllerBase.TargetController.UpdateViewStateTargets(_statisticKey);
            TaskCompeleted();
        }

        public override void ForceStop()
        {
            TaskCompeleted();
        }

        /// <summary>
        /// Завершение таски
        /// </summary>
        private void TaskCompeleted()
        {
            m_taskCompleted = true;
            if (OnTaskCompleted != null)
                OnTaskCompleted();
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
