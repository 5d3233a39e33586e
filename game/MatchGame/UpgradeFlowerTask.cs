/*
 * Shows the next petal on a flower view for a given grade and reports completion through
 * TaskCompleted. TaskCompleted sets the completed flag, invokes OnTaskCompleted and notifies the
 * task manager.
 */
using System;

namespace MatchGame
{
    public class UpgradeFlowerTask : KillGameElementTask
    {
        private GameElementFlowerView _flowerView;
        private readonly GameElementFlower.FLowerGrade _grade;

        public UpgradeFlowerTask(GameElementFlowerView flowerView, GameElementFlower.FLowerGrade grade)
        {
            _flowerView = flowerView;
            _grade = grade;
        }

        public override void Run()
        {
            // A paused task does nothing, and Resume calls Run again.
            if (m_taskOnPause)
            {
                return;
            }

            // Without a flower view there is nothing to change, so the task completes at once.
            if (_flowerView == null)
            {
                TaskCompleted();
                return;
            }

            ChangeFlowerGrade();
        }
        
        public override void ForceStop()
        {
            // Stopping marks the task incomplete yet still notifies the manager, without undoing
            // any petal.
            m_taskCompleted = false;
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        private void ChangeFlowerGrade()
        {
            switch (_grade)
            {
                // StartGrade shows no petal but still completes the task and plays the sound.
                case GameElementFlower.FLowerGrade.StartGrade:
                    break;
                case GameElementFlower.FLowerGrade.FirstGrade:
                    // Each grade turns on one petal, and earlier petals are not touched here.
                    _flowerView.Current.LeftPetal.SetActive(true);
                    break;
                case GameElementFlower.FLowerGrade.SecondGrade:
                    _flowerView.Current.RightPetal.SetActive(true);
                    break;
                case GameElementFlower.FLowerGrade.ThirdGrade:
                    _flowerView.Current.BottomPetal.SetActive(true);
                    break;
                default:
                    // An unknown grade throws before TaskCompleted, so the task manager is not
                    // notified.
                    throw new ArgumentOutOfRangeException();
            }

            TaskCompleted();
            // The sound plays after completion has been reported.
            Adapters.SoundsAdapter.PlaySound("Flower");
        }
        
        private void TaskCompleted()
        {
            m_taskCompleted = true;
            
            if (OnTaskCompleted != null)
            {
                OnTaskCompleted();
            }

            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
