/*
 * Moves a game object along a polyline of local positions one segment at a time, each segment
 * being a 0.058-second linear tween. An optional delay tween runs first. Each segment's completion
 * handler advances pos and calls MoveBySegment again, so the chain keeps going until the last
 * point is reached. At that point the completion callback runs and the task manager is notified.
 * ForceStop sets the shared tween key to 0, and MoveBySegment checks for that first, so a stopped
 * chain ends without reporting completion. The class also exposes a cubic Bezier easing function
 * as a static delegate.
 */
using System;
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class MoveObjectByLineTask : TaskBase
    {
        private readonly GameObject m_go;
        private readonly Vector2[] m_line;

        private int m_tweenName;
        private int pos;
        private readonly Action m_onTaskComplete;
        private readonly Action m_onTaskStarted;
        private readonly float m_delay;

        public MoveObjectByLineTask(GameObject go, Vector2[] line, Action onStarted = null, Action onComplete = null, float delay = 0)
        {
            m_go = go;
            m_line = line;
            // The task ID is the tween key for every tween this task starts, and the key also acts
            // as a running flag: 0 marks the task as stopped.
            m_tweenName = ID;

            pos = 0;

            m_onTaskStarted = onStarted;
            m_onTaskComplete = onComplete;
            m_delay = delay;

            DebugParams = go.ToString();
        }

        public override void Run()
        {
            if (m_onTaskStarted != null)
                m_onTaskStarted();

            if (Mathf.Approximately(m_delay, 0))
            {
                MoveBySegment();
            }
            else
            {
                // Tweens from zero to zero with an empty update, which makes it a pure timer. It
                // uses the same key, so ForceStop can cancel it.
                m_go.gameObject.Tween(m_tweenName, Vector3.zero, Vector3.zero, m_delay, TweenScaleFunctions.Linear,
                    t => { }, t => { MoveBySegment(); });
            }
            
            Adapters.SoundsAdapter.PlaySound("CellFall");
        }

        public override void ForceStop()
        {
            if (m_tweenName == 0)
                return;

            int key = m_tweenName;
            m_tweenName = 0;
            TweenFactory.RemoveTweenKey(key, TweenStopBehavior.Complete);
        }

        private void MoveBySegment()
        {
            if (m_tweenName == 0)
                return;

            // With three points, segments 0→1 and 1→2 run, and then pos reaches 2 and the task
            // ends. A line with zero or one point ends at once.
            if (pos >= m_line.Length - 1)
            {
                if (m_onTaskComplete != null)
                    m_onTaskComplete();

                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                return;
            }

            Vector2 from = m_line[pos];
            Vector2 to = m_line[pos + 1];

            // Each segment reuses the same key. The completion handler increments pos before
            // recursing, so the next call reads the next pair of points.
            m_go.gameObject.Tween(m_tweenName, from, to, 0.058f, TweenScaleFunctions.Linear,
                t => { m_go.gameObject.transform.localPosition = t.CurrentValue; }, t =>
                {
                    pos++;
                    MoveBySegment();
                });
        }

        public static readonly Func<float, float> EaseInExpo = easeInExpo;

        private static float easeInExpo(float progress)
        {
            // This curve runs from 0 at progress 0 to 1.72 at progress 1. At progress 0.5 it gives
            // 0 + 0.29625 + 0.255 + 0.215 = 0.76625.
            return KubicBezier(progress, 0.0f, 0.79f, .68f, 1.72f);
        }

        /// <summary>
        /// This is the Bernstein form of a one-dimensional cubic Bezier. It returns P0 at progress
        /// 0 and P3 at progress 1.
        /// </summary>
        private static float KubicBezier(float progress, float P0, float P1, float P2, float P3)
        {
            float a = (1 - progress) * (1 - progress) * (1 - progress) * P0;
            float b = 3 * progress * (1 - progress) * (1 - progress) * P1;
            float c = 3 * progress * progress * (1 - progress) * P2;
            float d = progress * progress * progress * P3;

            return a + b + c + d;
        }
    }
}
