/*
 * Base class for tappable popups above minions. Subclasses decide in OnClick when the callback
 * stored by SetCallback runs. The class also places the popup relative to its parent and shows or
 * hides a pointing arrow. ShowArrow fades the arrow in and starts looping move and scale tweens,
 * which DisableArrow stops before hiding the arrow.
 */
using System;
using UnityEngine;

namespace Map.Minions
{
    public abstract class PopupTouch : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_Arrow;

        /// <summary>
        /// Stays null until SetCallback is called; subclasses check for null before invoking it.
        /// </summary>
        protected Action clickCallback;

        /// <summary>
        /// Kept so DisableArrow can stop the fade separately from the tweens that target the arrow.
        /// </summary>
        protected Tween.Base m_ArrowOpacityTween;
        
        public abstract void OnClick();

        public void SetCallback(Action callback)
        {
            clickCallback = callback;
        }
        
        public void SetShiftDelta(float xShift, float yShift)
        {
            // Replaces the local position outright and sets z to 0, so any earlier shift is not
            // kept.
            transform.localPosition = new Vector3(xShift, yShift, 0);
        }

        public void ShowArrow(TutorialArrow.Side side, float posX = 0, float posY = 0)
        {
            // Alpha starts at 0 so the arrow does not show at full opacity before the fade-in
            // tween runs.
            m_Arrow.color = new Color(m_Arrow.color.r, m_Arrow.color.g, m_Arrow.color.b, 0f);
            m_Arrow.gameObject.SetActive(true);
            m_ArrowOpacityTween = TweenUUI.SpriteRendererOpacity(m_Arrow, 0.3f, 0.1f).From(0f)
                .To(1f).RealTime.Start();

            var transform1 = m_Arrow.transform;
            var localPosition = transform1.localPosition;
            // The offset is added to the arrow's current position and is not reset by
            // DisableArrow, so repeated calls shift it further.
            transform1.localPosition = new Vector3(localPosition.x + posX, localPosition.y + posY);
            
            var localPosition1 = transform1.localPosition;
            switch (side)
            {
                case TutorialArrow.Side.Left:
                    // The loop moves to posX beyond the already offset position plus 0.3. For
                    // example, an arrow at x 1 with posX 0.2 sits at 1.2 and swings toward 1.7.
                    Tween.Move(m_Arrow, 1f, 0.1f).ToX(localPosition1.x + 0.3f + posX)
                        .PingPong.Start();
                    Tween.Scale(m_Arrow, 1f, 0.1f).From(0.65f, 0.65f)
                        .To(0.5f, 0.8f).PingPong.Start();
                    break;
                case TutorialArrow.Side.Top:
                    // Moves downward by 0.3 plus posY from the offset position; sides other than
                    // Left and Top only fade in and do not loop.
                    Tween.Move(m_Arrow, 1f, 0.1f).ToY(localPosition1.y - 0.3f - posY)
                        .PingPong.Start();
                    Tween.Scale(m_Arrow, 1f, 0.1f).From(0.65f, 0.65f)
                        .To(0.5f, 0.8f).PingPong.Start();
                    break;
            }
        }

        public void DisableArrow()
        {
            if (m_Arrow != null)
            {
                // Stops the looping move and scale tweens that target the arrow; the opacity tween
                // is stopped separately below.
                Tween.Stop(m_Arrow);

                if (m_ArrowOpacityTween != null)
                    m_ArrowOpacityTween.Stop();

                m_ArrowOpacityTween = null;

                m_Arrow.gameObject.SetActive(false);
            }
        }
    }
}
