/*
 * A balloon element removed by an animation that the task manager drives. KillByTaskManager fades
 * the background image, lifts the element 76 units and shrinks it to nothing over one second. It
 * then destroys the object and reports completion to the stored task. ForceCancelKillByTaskManager
 * stops the tween early through its key, using Complete behaviour.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class GameElementBallonView : GameElementBaseView
    {
        private string m_animKeyNew;

        public override void KillByTaskManager(KillObjectTask task)
        {
            m_killObjectTask = task;
            m_ElementModel = null;

            var image = m_Background.gameObject.GetComponent<Image>();
            // Without an Image on the background, the method stops before any tween starts and no
            // completion is reported from here.
            if (image == null)
                return;

            Color startColor = image.color;
            Color endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
            // The instance id makes the key unique per element, so cancelling one balloon's tween
            // leaves the others running.
            m_animKeyNew = string.Format("killweightobject_{0}", gameObject.GetInstanceID());

            Vector3 startPosition = gameObject.transform.localPosition;
            Vector3 finishPosition = gameObject.transform.localPosition;
            finishPosition.y += 76f;

            m_Background.gameObject.Tween(m_animKeyNew, startColor, endColor, 1f, TweenScaleFunctions.Linear,
                (ITween<Color> t) => {
                    image.color = t.CurrentValue;
                    // One tween drives colour, position and scale together. Progress runs from 0
                    // to 1, so at 0.5 the element has half its starting alpha, is 38 units up and
                    // is at half scale.
                    gameObject.transform.localPosition = Vector3.Lerp(startPosition, finishPosition, t.CurrentProgress);
                    gameObject.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, t.CurrentProgress);
                },
                (ITween<Color> t) => {
                    m_animKeyNew = null;
                    Destroy(gameObject);
                    if (m_killObjectTask != null)
                        m_killObjectTask.OnKillCompleted();
                });
        }

        public override void ForceCancelKillByTaskManager()
        {
            // The key is cleared in the completion callback, so an empty key means there is no
            // tween left to stop.
            if (!string.IsNullOrEmpty(m_animKeyNew))
            {
                TweenFactory.RemoveTweenKey(m_animKeyNew, TweenStopBehavior.Complete);
                m_animKeyNew = null;
            }
        }
    }
}
