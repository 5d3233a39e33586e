/*
 * Opens a crowd element. Run fires the start callback, plays a Level1 crowd effect at the
 * element's position and plays a sound. When the effect finishes, TaskComplete marks the task
 * done, fires OnTaskCompleted and notifies the task manager. ForceStop calls TaskComplete
 * directly.
 */
using UnityEngine;

namespace MatchGame
{
    public class OpenCrowdTask : KillGameElementTask
    {
        private readonly Vector3 _crowdPosition;

        public OpenCrowdTask(GameElementCrowdView crowdElementViewView)
        {
            // The world position is captured when the task is built, so later movement of the
            // element does not change where the effect plays.
            _crowdPosition = crowdElementViewView.transform.position;
        }

        public override void Run()
        {
            if(m_taskOnPause)
                return;

            if(OnTaskStart != null)
                OnTaskStart();
            
            var crowEffect = GameControllerBase.EffectController.CreateCrowEffect(_crowdPosition, GameElementCrowd.CrowdLevels.Level1);
            crowEffect.OnEffectComplete += TaskComplete;
            Adapters.SoundsAdapter.PlaySound("GraniteLevelDown");
        }

        public override void ForceStop()
        {
            TaskComplete();
        }

        private void TaskComplete()
        {
            m_taskCompleted = true;
            if(OnTaskCompleted != null)
                OnTaskCompleted();
            
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
