/*
 * Hides a cell's element, moves it and shows it again, as one task run by the task manager. Run
 * calls onStart, halts the element's elastic motion and, after an optional delay, chains FadeOut,
 * Swap and FadeIn through tween completion callbacks. FadeIn's callback calls onComplete, restarts
 * the elastic motion and reports the task done. All stages share one tween name built from the
 * task ID, and ForceStop removes that name. The cell's emptiness is checked again at each stage,
 * so an empty cell still runs the timings with no image to change.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class ShuffleElementTask : TaskBase
    {
        private CellView m_from;
        private Vector3 m_newPosition;
        private string m_tweenName;
        private System.Action m_onStart;
        private System.Action m_onComplete;
        private float m_delay;

        public ShuffleElementTask(CellView from, Vector3 newPosition, System.Action onStart = null, System.Action onComplete = null, float delay = 0f)
        {
            m_from = from;
            m_newPosition = newPosition;
            // Every stage reuses this name, so one removal in ForceStop reaches whichever stage is
            // running.
            m_tweenName = string.Format("ShuffleElementTask_{0}", ID);
            m_onStart = onStart;
            m_onComplete = onComplete;
            m_delay = delay;
        }

        public override void Run()
        {
            if (m_onStart != null)
            {
                m_onStart();
            }

            if (!m_from.IsCellEmpty)
            {
                m_from.ElementView.StopElasticMove(true);
            }
            
            // Delays close enough to zero skip the timer; otherwise a tween from zero to zero
            // serves only as a wait of m_delay seconds. Example: a delay of 0.5 makes the whole
            // task take about 0.5 + 0.73 + 0.73 = 1.96 seconds.
            if (Mathf.Approximately(m_delay, 0f))
            {
                FadeOut();
            }
            else
            {
                m_from.gameObject.Tween(m_tweenName, Vector3.zero, Vector3.zero, m_delay, TweenScaleFunctions.CubicEaseInOut,
                    (t) =>
                    {
                        // Update.
                    },
                    (t) =>
                    {
                        FadeOut();
                    }
                );
            }
        }

        public override void ForceStop()
        {
            if (!string.IsNullOrEmpty(m_tweenName))
            {
                TweenFactory.RemoveTweenKey(m_tweenName, TweenStopBehavior.Complete);
            }
        }

        private void FadeIn()
        {
            // The fade-in targets full opacity whatever the alpha was before FadeOut, so an image
            // that started at alpha 0.8 ends at 1.
            Image imgComponent = m_from.IsCellEmpty ? null : m_from.ElementView.m_Background;
            Color start = Color.black;
            Color target = Color.black;
            if (imgComponent != null)
            {
                start = imgComponent.color;
                target = new Color(start.r, start.g, start.b, 1f);
            }

            m_from.gameObject.Tween(m_tweenName, start, target, 0.73f, TweenScaleFunctions.Linear,
                (t) =>
                {
                    if (imgComponent != null)
                    {
                        imgComponent.color = t.CurrentValue;
                    }
                },
                (t) =>
                {
                    if (m_onComplete != null)
                    {
                        m_onComplete();
                    }

                    // The elastic motion stopped in Run resumes only here, after the element sits
                    // at its new position.
                    if (!m_from.IsCellEmpty)
                    {
                        m_from.ElementView.StartElasticMove();
                    }

                    GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                }
            );
        }

        private void FadeOut()
        {
            Image imgComponent = m_from.IsCellEmpty ? null : m_from.ElementView.m_Background;
            Color start = Color.black;
            Color target = Color.black;
            if (imgComponent != null)
            {
                start = imgComponent.color;
                target = new Color(start.r, start.g, start.b, 0f);
            }

            m_from.gameObject.Tween(m_tweenName, start, target, 0.73f, TweenScaleFunctions.Linear,
                (t) =>
                {
                    if (imgComponent != null)
                    {
                        imgComponent.color = t.CurrentValue;
                    }
                },
                (t) =>
                {
                    Swap();
                }
            );
        }

        private void Swap()
        {
            if (!m_from.IsCellEmpty)
            {
                m_from.ElementView.gameObject.transform.localPosition = m_newPosition;
            }

            FadeIn();
        }
    }
}
