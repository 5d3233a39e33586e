/*
 * Places and refreshes floating HUD panels above a map object. RepositionHUDs lifts the panel root
 * to the top of the tallest sprite and stacks each panel above the one before it. Update calls
 * UpdateHUD according to updateInterval. UpdateHUD records the real time and the rendered frame,
 * and Update and OnUpgrade check both values to avoid refreshing twice. ShowArrow starts fade and
 * bounce tweens, and DisableArrow and OnDestroy stop them.
 */
using System;
using System.Linq;
using Core;
using Game.Windows.UnityGui;
using static Tween;
using UnityEngine;
using Time = UnityEngine.Time;

namespace Map.MapObjectHUD
{
    /// <summary>
    /// Floating panel stacked above a map object. It refreshes on a chosen interval, at most once
    /// per rendered frame, and can show a bouncing hint arrow.
    /// </summary>
    public class Base : MonoBehaviour
    {
        [NonSerialized]
        public Map map;

        [NonSerialized]
        public MapObject mapObject;

        protected Tween.Base akz;

        protected Tween.Base mainIconTweenAlpha = null;

        protected Tween.Base m_ArrowOpacityTween = null;

        public UpdateInterval updateInterval;

        public int order;

        public float height;

        /// <summary>
        /// Frame of the last UpdateHUD. Overrides must call base.UpdateHUD, or this value and
        /// previousTime never change and the once-per-frame and once-per-second limits stop
        /// working.
        /// </summary>
        private int renderFrame;

        /// <summary>
        /// Real time, so OncePerSecond refreshes at the same pace when the time scale is changed.
        /// </summary>
        private float previousTime;

        [SerializeField] private SpriteRenderer m_Arrow = null;

        public enum UpdateInterval
        {
            Never,
            EveryFrame,
            OncePerSecond
        }

        /// <summary>
        /// Anchors the HUD stack at the top of the tallest sprite, then stacks panels upward in
        /// dictionary order; for example heights 1 and 2 centre at 0.5 and 2.
        /// </summary>
        public static void RepositionHUDs(MapObject mapObject)
        {
            // Starting at 0 keeps the anchor at or above the object origin even when every sprite
            // lies below it.
            var height = 0.0F;
            foreach (var sprite in mapObject.currentLevel.sprites)
            {
                height = Mathf.Max(height, mapObject.currentLevel.transform.localPosition.y + sprite.transform.localPosition.y + sprite.GetBounds().max.y);
            }

            if (mapObject.upgrade.mapObjectUpgrade != null)
            {
                foreach (var sprite in mapObject.upgrade.mapObjectUpgrade.sprites)
                {
                    // Upgrade sprites are offset by their own parent, not by currentLevel.
                    height = Mathf.Max(height, sprite.transform.parent.localPosition.y + sprite.transform.localPosition.y + sprite.GetBounds().max.y);
                }
            }

            mapObject.hudsTransform.localPosition = new Vector3(0.0F, height);

            if (mapObject.huds != null)
            {
                var stackHeight = 0.0F;
                for (var i = 0; i < mapObject.huds.Count; i++)
                {
                    var hud = mapObject.huds.ElementAt(i).Value;
                    // Panels are centred on their position, so each one sits half its height above
                    // the stack so far.
                    hud.transform.localPosition = new Vector3(0.0F, stackHeight + hud.height / 2.0F);
                    stackHeight += hud.height;
                }
            }
        }

        public virtual void UpdateHUD()
        {
            this.previousTime = Time.realtimeSinceStartup;
            this.renderFrame = Time.renderedFrameCount;
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
            // Skips the refresh when UpdateHUD already ran this frame, for example after
            // OnUpgrade.
            if (this.renderFrame != Time.renderedFrameCount)
            {
                // && binds tighter than ||, so only OncePerSecond waits a second: previousTime
                // 10.0 and now 11.2 refreshes, while now 10.9 does not. Never does not refresh
                // here.
                if (this.updateInterval == UpdateInterval.EveryFrame ||
                    this.updateInterval == UpdateInterval.OncePerSecond &&
                    Time.realtimeSinceStartup - this.previousTime > 1.0F)
                {
                    this.UpdateHUD();
                }
            }
        }

        public virtual void OnUpgrade()
        {
            // An upgrade refreshes at once whatever the interval is, including Never, unless the
            // panel was already refreshed this frame.
            if (this.renderFrame != Time.renderedFrameCount)
            {
                this.UpdateHUD();
            }
        }

        public virtual void UpdateLanguage()
        {
        }

        public void ShowArrow(TutorialArrow.Side side, float posX = 0.0F, float posY = 0.0F)
        {
            // Alpha is cleared before the arrow is shown, so it does not flash at full opacity for
            // one frame.
            this.m_Arrow.color = new Color(this.m_Arrow.color.r, this.m_Arrow.color.g, this.m_Arrow.color.b, 0.0F);
            this.m_Arrow.gameObject.SetActive(true);
            // The fade uses real time, so the arrow still appears while game time is paused.
            this.m_ArrowOpacityTween = TweenUUI.SpriteRendererOpacity(this.m_Arrow, 0.3F, 0.1F).From(0.0F).To(1.0F).RealTime.Start();

            var initialPosition = this.m_Arrow.transform.localPosition;
            // The offset is added to the arrow's current local position, not to a stored start.
            this.m_Arrow.transform.localPosition = new Vector3(initialPosition.x + posX, initialPosition.y + posY);
            var newPosition = this.m_Arrow.transform.localPosition;

            // Any other side gets no bounce and only fades in.
            switch (side)
            {
                case TutorialArrow.Side.Left:
                    // PingPong moves the arrow between its position and a point to the right,
                    // while it squashes from 0.65 to 0.5 by 0.8 and back.
                    Tween.Move(this.m_Arrow, 1.0F, 0.1F).ToX(newPosition.x + 0.3F + posX).PingPong.Start();
                    Tween.Scale(this.m_Arrow, 1.0F, 0.1F).From(0.65F, 0.65F).To(0.5F, 0.8F).PingPong.Start();
                    break;
                case TutorialArrow.Side.Top:
                    // Top bounces the arrow downward instead.
                    Tween.Move(this.m_Arrow, 1.0F, 0.1F).ToY(newPosition.y - 0.3F - posY).PingPong.Start();
                    Tween.Scale(this.m_Arrow, 1.0F, 0.1F).From(0.65F, 0.65F).To(0.5F, 0.8F).PingPong.Start();
                    break;
            }
        }

        /// <summary>
        /// Stops tweens that still point at this panel so they do not run on a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            if (this.akz != null)
            {
                this.akz.Stop();
            }

            this.akz = null;

            if (this.mainIconTweenAlpha != null)
            {
                this.mainIconTweenAlpha.Stop();
            }
            this.mainIconTweenAlpha = null;

            this.DisableArrow();
        }

        public void DisableArrow()
        {
            // The check lets OnDestroy call this when no arrow is assigned.
            if (this.m_Arrow != null)
            {
                // This stops the move and scale tweens on the arrow. The opacity tween is kept in
                // its own field and is stopped next.
                Tween.Stop(this.m_Arrow);
                if(this.m_ArrowOpacityTween != null)
                    this.m_ArrowOpacityTween.Stop();
                this.m_ArrowOpacityTween = null;
                this.m_Arrow.gameObject.SetActive(false);
            }
        }
    }
}
