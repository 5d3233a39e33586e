/*
 * Stretches a fill sprite to the elapsed share of totalTime and prints the remaining time; the
 * values come from SetProgress or from a subclass that sets the fields itself.
 */
using UnityEngine;

namespace Map.MapObjectHUD
{
    /// <summary>
    /// Полоска строительства\прокачки
    /// </summary>
    public class ProgressBar : Base
    {
        #region Inspector

        public SpriteRenderer backgroundSprite;
        public SpriteRenderer progressSprite;
        public TMPro.TextMeshPro timerLabel;

        #endregion

        protected float totalTime;
        protected float timeLeft;

        public virtual void SetProgress(int timeLeft, int totalTime)
        {
            this.timeLeft = timeLeft;
            this.totalTime = totalTime;
        }

        /// <summary>
        /// Обновление полоски
        /// </summary>
        public override void UpdateHUD()
        {
            base.UpdateHUD();

            float backgroundWidth = backgroundSprite.size.x;
            // Totals smaller than the fill track width (background width minus 0.4) switch to
            // per-frame refresh, and larger ones refresh once a second.
            updateInterval = totalTime < backgroundWidth - 0.4f ? UpdateInterval.EveryFrame : UpdateInterval.OncePerSecond;

            float progressPrevX = progressSprite.bounds.min.x;

            if (totalTime > 0)
            {
                float rate = (totalTime > 0) ? (1f - Mathf.Clamp01(timeLeft / totalTime)) : 1f;

                // Example: background 2.4, total 100 and 25 left give rate 0.75 and width 0.34 +
                // 2.0 × 0.75 = 1.84.
                progressSprite.size = new Vector2(0.34f + (backgroundWidth - 0.4f) * rate, progressSprite.size.y);

                float progressCurrX = progressSprite.bounds.min.x;
                float progressShiftX = (progressCurrX - progressPrevX);
                // Moving back by the shift of the left bound keeps the bar's left edge fixed, so
                // the bar grows to the right.
                progressSprite.transform.Translate(new Vector3(-progressShiftX, 0, 0));
            }
            else
            {
                progressSprite.size = new Vector2(0, progressSprite.size.y);
            }

            timerLabel.text = Misc.LeftTimeToString(timeLeft);
        }
    }
}
