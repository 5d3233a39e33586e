/*
 * Hands the kill of a game element to the element itself, optionally after a delay. With a delay
 * of about zero, Run calls the element's KillByTaskManager at once. Otherwise it starts a
 * zero-to-zero tween on the element, keyed by the task ID, whose completion callback makes that
 * call after the delay. The element reports back through OnKillCompleted, which notifies the task
 * manager. ForceStop ends any pending delay tween with the Complete stop behaviour and asks the
 * element to cancel its kill.
 */
using UnityEngine;
using DigitalRuby.Tween;

namespace MatchGame
{
    /// <summary>
    /// Задача на уничтожение игровой сущности
    /// </summary>
    public class KillObjectTask : TaskBase
    {
        private float m_delay;
        private GameElementBaseView m_go;
        private string m_animKey;

        public KillObjectTask(GameElementBaseView go, float delay = 0.0f)
        {
            m_go = go;
            m_delay = delay;
        }

        /// <summary>
        /// Выполнение задачи
        /// </summary>
        public override void Run()
        {
            if (Mathf.Approximately(m_delay, 0))
            {
                RunTask();
            }
            else
            {
                m_animKey = string.Format("killobject_run_{0}", ID);
                m_go.gameObject.Tween(m_animKey, Vector2.zero, Vector2.zero, m_delay, TweenScaleFunctions.Linear, null, t => { RunTask(); });
            }
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_animKey))
            {
                TweenFactory.RemoveTweenKey(m_animKey, TweenStopBehavior.Complete);
                m_animKey = null;
            }
            m_go.ForceCancelKillByTaskManager();
        }

        private void RunTask()
        {
            m_go.KillByTaskManager(this);
        }

        /// <summary>
        /// Обработка события окончания уничтожения игровой сущности
        /// </summary>
        public void OnKillCompleted()
        {
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }
    }
}
