/*
 * Melts a sand bank through its Animator. Run sets the "SandMelts" trigger, plays a sound and
 * waits for the view's OnKillAnimationComplete event. Completion can come from that event, from
 * ForceStop, or at once when the view is already destroyed. It sets the flag, raises
 * OnTaskCompleted, destroys the view if it still exists and notifies the task manager.
 */
using UnityEngine;
using Adapters;

namespace MatchGame
{
    /// <summary>
    /// Таска на очистку "кучки" песка на поле
    /// </summary>
    public class KillSandBankTask : KillGameElementTask
    {
        Animator _sandBankAnimator;
        GameElementSandBankView _sandBankView;

        public KillSandBankTask(Animator sandBankAnimator, GameElementSandBankView sandBankView)
        {
            _sandBankAnimator = sandBankAnimator;
            _sandBankView = sandBankView;
        }

        public override void Run()
        {
            if (m_taskOnPause)
                return;

            if (_sandBankView == null)
            {
                TaskCompleted();
                return;
            }

            _sandBankAnimator.SetTrigger("SandMelts");
            SoundsAdapter.PlaySound("SandBank");
            _sandBankView.OnKillAnimationComplete += TaskCompleted;
        }

        public override void ForceStop()
        {
            TaskCompleted();
        }

        /// <summary>
        /// Завершение таски
        /// </summary>
        private void TaskCompleted()
        {
            m_taskCompleted = true;
            if (OnTaskCompleted != null)
                OnTaskCompleted();
            // The check covers completion reached after the view was already destroyed, such as
            // the early branch in Run.
            if (_sandBankView != null)
                GameObject.Destroy(_sandBankView.gameObject);
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
