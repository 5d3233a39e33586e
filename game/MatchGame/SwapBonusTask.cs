/*
 * Fades a cell's element out, moves it to a new local position and fades it back in, then reports
 * completion to the task manager. The flow runs from Run through an optional delay, FadeOut, Swap
 * and FadeIn, with each stage started from the previous tween's completion callback and each fade
 * lasting one second. Unlike the shuffle task it leaves elastic motion alone. Each stage stores
 * its own tween name in m_tweenName, so the field names the stage started last.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class SwapBonusTask : TaskBase
    {
        private CellView m_from;
        private Vector3 m_newPosition;
        private string m_tweenName;
        private System.Action m_onStart;
        private System.Action m_onComplete;
        private float m_delay;

        public SwapBonusTask(CellView from, Vector3 newPosition, System.Action onStart = null, System.Action onComplete = null, float delay = 0f)
        {
            m_from = from;
            m_newPosition = newPosition;
            m_tweenName = string.Format("PlaceStarBonusOnField_{0}", ID);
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

            // A near-zero delay goes straight to FadeOut; otherwise a zero-to-zero tween acts only
            // as a timer. Example: a delay of 0.25 gives a total of about 2.25 seconds.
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
            // The name is cleared before the removal, so the loop repeats only if stopping one
            // tween starts another stage that stores a new name, as FadeOut's callback does
            // through Swap and FadeIn.
            while (!string.IsNullOrEmpty(m_tweenName))
            {
                string tweenName = m_tweenName;
                m_tweenName = null;
                TweenFactory.RemoveTweenKey(tweenName, TweenStopBehavior.Complete);
            }
        }

        private void FadeIn()
        {
            Image imgComponent = m_from.IsCellEmpty ? null : m_from.ElementView.m_Background;
            Color start = Color.black;
            Color target = Color.black;
            if (imgComponent != null)
            {
                start = imgComponent.color;
                // Alpha goes to 1 regardless of the image's alpha before the fade-out.
                target = new Color(start.r, start.g, start.b, 1f);
            }
            // This replaces the fade-out's name so that ForceStop targets the fade-in.
            m_tweenName = string.Format("SwapBonusFadeIn_{0}", ID);
            m_from.gameObject.Tween(m_tweenName, start, target, 1f, TweenScaleFunctions.Linear,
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

            m_tweenName = string.Format("SwapBonusFadeOut_{0}", ID);
            m_from.gameObject.Tween(m_tweenName, start, target, 1f, TweenScaleFunctions.Linear,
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
                // Only the position changes here, and the image stays at alpha 0 until FadeIn; an
                // empty cell skips the move but still fades in.
                m_from.ElementView.gameObject.transform.localPosition = m_newPosition;
            }

            FadeIn();
        }
    }
}
