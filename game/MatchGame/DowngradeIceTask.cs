/*
 * Plays one step of ice damage. The ice level is captured when the task is built. Run completes at
 * once for a destroyed view. Otherwise it creates that level's effect, removes or swaps the ice
 * visuals, and completes when the effect ends.
 */
using DigitalRuby.Tween;
using UnityEngine;
using DG.Tweening;

namespace MatchGame
{
    public class DowngradeIceTask : KillGameElementTask
    {
        GameElementIceView m_iceView;
        CellView.KillEnemyParams m_killParams;
        private string m_tweenName;

        internal System.Action OnTaskStarted;
        IceModel.IceLevels m_iceLevel;

        public DowngradeIceTask(GameElementIceView iceView, CellView.KillEnemyParams killParams)
        {
            m_iceView = iceView;
            m_killParams = killParams;
            m_tweenName = $"DowngradeIce_{ID}";

            // This is a snapshot taken at construction, so later model changes do not alter which
            // effect plays.
            m_iceLevel = iceView.IceModel.Level;
        }

        public override void Run()
        {
            // A paused task returns without raising OnTaskStarted or touching the view.
            if (m_taskOnPause == true)
            {
                return;
            }

            // A destroyed view completes the task at once and notifies the task manager.
            if (m_iceView == null)
            {
                m_taskCompleted = true;
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                return;
            }
            
            if (OnTaskStarted != null)
                OnTaskStarted();

            DoDowngradeOrKill();
        }
        
        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_tweenName))
            {
                TweenFactory.RemoveTweenKey(m_tweenName, TweenStopBehavior.Complete);
                m_tweenName = null;
            }
        }

        private void DoDowngradeOrKill()
        {
            // The effect is created at the ice's position before the view may be destroyed below.
            EffectView effectView = GameControllerBase.EffectController.CreateEffect(m_iceLevel, m_iceView.transform.position);

            if (m_iceLevel == IceModel.IceLevels.Kill)
            {
                // The Kill level removes the whole ice object; any other level shows the first
                // visual and hides the second.
                UnityEngine.Object.Destroy(m_iceView.gameObject);
            }
            else
            {
                m_iceView.m_levels[0].gameObject.SetActive(true);
                m_iceView.m_levels[1].gameObject.SetActive(false);
            }

            // Completion waits for the effect. It sets the flag, raises OnTaskCompleted, then
            // notifies the task manager.
            effectView.OnEffectComplete += delegate
            {
                m_taskCompleted = true;
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            };

            Adapters.SoundsAdapter.PlaySound("IceLevelDown");
        }
    }
}
