/*
 * Waits a given time and then passes a stored parameter to a callback, reporting completion to the
 * task manager first. A nonzero wait runs a zero-to-zero tween on a temporary GameObject under the
 * game field, and the tween's completion callback destroys that object.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class WaitTask : TaskBase
    {
        private readonly float m_Delay;
        public System.Action<object> m_ActionOnComptile;
        private readonly object m_Param;
        
        private string m_animKey;

        public WaitTask(float delayInSeconds, System.Action<object> actionOnComptile, object param = null)
        {
            m_Delay = delayInSeconds;
            m_ActionOnComptile = actionOnComptile;
            m_Param = param;
        }


        public override void Run()
        {
            // A delay near zero completes synchronously inside Run, with no tween, object or
            // sound.
            if (Mathf.Approximately(m_Delay, 0f))
            {
                OnComplite();
            }
            else
            {
                m_animKey = string.Format("WaitTask_{0}", ID);
                var tweenGo = new GameObject("tempWaitTaskTweenGo");
                tweenGo.transform.SetParent(GameControllerBase.GameFieldController.gameObject.transform);
                tweenGo.Tween(m_animKey, Vector2.zero, Vector2.zero, m_Delay, TweenScaleFunctions.Linear,
                    null,
                    (t) =>
                    {
                        // Clearing the key first makes a later ForceStop do nothing.
                        m_animKey = null;
                        OnComplite();
                        Object.Destroy(tweenGo);
                    }
                );
                Adapters.SoundsAdapter.PlaySound("CreateSuperCellSound");
            }
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_animKey))
            {
                TweenFactory.RemoveTweenKey(m_animKey, TweenStopBehavior.Complete);
                m_animKey = null;
            }
        }

        private void OnComplite()
        {
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
            // The manager hears of completion before the callback receives m_Param.
            m_ActionOnComptile.Invoke(m_Param);
        }
    }
}
