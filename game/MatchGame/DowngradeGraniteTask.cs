/*
 * Lowers a granite element's visual level as a task, optionally after a delay. A named tween
 * serves only as a timer, and the downgrade reports completion only in the Level1 case.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class DowngradeGraniteTask : TaskBase
    {
        GameElementGraniteView m_graniteView;
        private string m_tweenName;
        private float m_delay;

        public DowngradeGraniteTask(GameElementGraniteView view, float delay = 0)
        {
            m_graniteView = view;
            // The name includes the task ID, so ForceStop removes only this task's timer.
            m_tweenName = $"DowngradeGranite_{ID}";
            m_delay = delay;
        }

        public override void Run()
        {
            // Approximately treats tiny float delays as zero and skips the timer.
            if (Mathf.Approximately(m_delay, 0))
                PlayDowngradeAnimation();
            else
                m_graniteView.gameObject.Tween(m_tweenName, Vector3.zero, Vector3.zero, m_delay, TweenScaleFunctions.Linear, (t) => { }, (t) => 
                {
                    PlayDowngradeAnimation();
                });
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_tweenName))
            {
                TweenFactory.RemoveTweenKey(m_tweenName, TweenStopBehavior.Complete);
                // Clearing the name stops a second ForceStop from removing the key again.
                m_tweenName = null;
            }
        }

        private void PlayDowngradeAnimation()
        {
            var graniteModel = m_graniteView.ElementModel as GraniteModel;
                
            // Only Level1 plays the effect, swaps the two level visuals and notifies; other levels
            // do nothing here.
            if(graniteModel.Level == GraniteModel.GraniteLevels.Level1)
            {
                GameControllerBase.EffectController.CreateEffect(m_graniteView, graniteModel.Level);

                m_graniteView.m_levels[0].gameObject.SetActive(true);
                m_graniteView.m_levels[1].gameObject.SetActive(false);
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            }
        }
    }
}
