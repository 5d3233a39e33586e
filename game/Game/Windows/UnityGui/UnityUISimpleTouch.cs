/*
 * Touch control with tweened feedback. OnPress scales the object and fades a pressed-state sprite
 * overlay, and OnClick runs an optional callback and then StartEvents. With scaleOnClick,
 * StartEvents waits for the shrink-and-release animation to finish. Tweens are kept in fields so
 * they can be stopped.
 */
using System;
using UnityEngine;

namespace Game.Windows.UnityGui
{
	public class UnityUISimpleTouch : UnityUISimpleBase
	{
		private void OnEnable()
		{
			if (pressed != null)
			{
				pressed.color = new Color(alpha, alpha, alpha, alpha);
				pressed.gameObject.SetActive(false);
			}
		}

		private void OnDisable()
		{
			if (scaleTween != null)
			{
				scaleTween.Stop();
				scaleTween = null;
			}
			if (opacityTween != null)
			{
				opacityTween.Stop();
				opacityTween = null;
			}
			if (delayTween != null)
			{
				delayTween.Stop();
				delayTween = null;
			}
			// Restores full size in case a scale tween was stopped midway.
			if (scale || scaleOnClick)
			{
				base.transform.localScale = Vector3.one;
			}
		}

		public void SetCallback(Action callback)
		{
			this.clickCallback = callback;
		}

		public void OnClick()
		{
			// The callback runs even when the component is disabled; the animation and StartEvents
			// do not.
			if (this.clickCallback != null)
			{
				this.clickCallback();
			}
			if (!base.enabled)
			{
				return;
			}
			if (this.scaleOnClick)
			{
				this.scaleTween = Tween.Scale(base.transform, this.pressTime, 0f).To(this.scaleFactor, this.scaleFactor).OnComplete(delegate()
				{
					Tween.Scale(base.transform, this.releaseTime, 0f).To(1f, 1f).Start();
				}).Start();
			}
			if (this.delayTween != null)
			{
				this.delayTween.Stop();
			}
			// A pending delayed StartEvents is cancelled first, so rapid clicks do not queue
			// several runs; with scaleOnClick the wait is 0.025 + 0.2 = 0.225 seconds.
			this.delayTween = Tween.Delay(this.scaleOnClick ? (this.pressTime + this.releaseTime) : 0f, delegate()
			{
				StartEvents();
			});
		}

		public void OnPress(bool down)
		{
			if (!base.enabled)
			{
				return;
			}
			// With scaleOnClick, press scaling is left to OnClick; a press scales to scaleFactor
			// (0.9 by default) and a release scales back to 1.
			if (this.scale && !this.scaleOnClick)
			{
				float targetScale = down ? this.scaleFactor : 1f;
				this.scaleTween = Tween.Scale(base.transform, down ? this.pressTime : this.releaseTime, 0f).To(targetScale, targetScale).Start();
			}
			if (this.pressed != null)
			{
				this.pressed.gameObject.SetActive(true);
				if (this.opacityTween != null)
				{
					this.opacityTween.Stop();
				}
				this.opacityTween = Tween.Value(0.3f, 0f).From(down ? this.pressTime : this.releaseTime).To((float)(down ? 1 : 0)).OnUpdate(delegate(float alpha)
				{
					this.pressed.color = new Color(alpha, alpha, alpha, alpha);
				}).Start().OnComplete(delegate()
				{
					// After the fade, the overlay stays active only for a press.
					this.pressed.gameObject.SetActive(down);
				});
			}
		}
		
		public SpriteRenderer pressed;
		public float scaleFactor = 0.9f;
		public bool scale;
		public bool scaleOnClick;

		private Tween.Base scaleTween;
		private Tween.Base opacityTween;
		private Tween.Base delayTween;

		private float pressTime = 0.025f;
		private float releaseTime = 0.2f;
		protected Action clickCallback;
		private float alpha;
	}
}
