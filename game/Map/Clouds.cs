/*
 * Covers and uncovers the map with a cloud animation synced to camera zoom tweens, locking touch
 * input for each transition. CloudsOut aims at the camera cell of the darkness part for the
 * current location, which it gets from the game locations manager. It zooms to 55% between
 * pinchMin and pinchMax over the show clip length minus 0.5 s. Because visible starts true,
 * CloudsIn does nothing until CloudsOut has run.
 */
using UnityEngine;

namespace Map
{
	public class Clouds : MonoBehaviour
	{
		[SerializeField] Animator m_transition;
		[SerializeField] AnimationClip m_transitionHideAnimation;
		[SerializeField] AnimationClip m_transitionShowAnimation;
		[SerializeField] GameObject m_transitionGameObject;

		bool m_MovingIn = false;
		bool m_MovingOut = false;
		bool visible = true;

		public bool AreMovingIn { get { return m_MovingIn; } }
		public bool AreMovingOut { get { return m_MovingOut; } }
		public bool AreMoving { get { return visible || m_MovingIn || m_MovingOut; } }

		public void CloudsIn(System.Action onComplete = null)
		{
			if (visible)
			{
				if (onComplete != null)
					onComplete();
				return;
			}

			m_MovingIn = true;
			visible = true;

			float delay = 0.1f;
			float duration = m_transitionHideAnimation.length;

			// Touch stays locked until the zoom tween's OnFinal handler unlocks it.
			TouchLocker.Lock(-1f);
			m_transitionGameObject.SetActive(true);
			m_transition.SetTrigger("TransitionHide");

			var map = Game.Main.Instance.map;
			map.mapPanZoom.ZoomTo(map.mapPanZoom.pinchMax, Vector2.zero, duration, delay)
				.OnComplete(() =>
				{
					if (onComplete != null)
						onComplete();
				})
				.OnFinal(() =>
				{
					m_MovingIn = false;
					TouchLocker.Unlock();
				});
		}

		public void CloudsOut(System.Action onComplete = null)
		{
			if (!visible)
			{
				if (onComplete != null)
					onComplete();
				return;
			}

			m_MovingOut = true;
			visible = false;

			float delay = 0.1f;
			float duration = m_transitionShowAnimation.length;

			TouchLocker.Lock(-1f);
			m_transitionGameObject.SetActive(true);
			m_transition.SetTrigger("TransitionShow");

			// Zooming in always starts from the fully zoomed-out view.
			Map.Instance.mapPanZoom.SetPinch(Map.Instance.mapPanZoom.pinchMax);

			var locationsManager = Quests.GameQuestsSingleton.Instance.GameLocationsManager;
			var currentLocationPart = locationsManager.GetDarknessPart(locationsManager.CurrentLocationId);

			var map = Map.Instance;
			Vector2 targetPosition = map.Cell2WorldPosition(currentLocationPart.m_CameraPointX, currentLocationPart.m_CameraPointY);

			// When a zoom-to tween is already running, no zoom starts; the code waits the same
			// total time, 0.1 s plus the clip length minus 0.5 s, then hides the clouds.
			if (!Tween.IsRunning("zoom-to"))
			{
				map.mapPanZoom
					.ZoomTo(Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, 0.55f), targetPosition, duration - 0.5f, delay)
					.OnComplete(() =>
					{
						m_transitionGameObject.SetActive(false);

						if (onComplete != null)
							onComplete();
					})
					.OnFinal(() =>
					{
						m_MovingOut = false;
						TouchLocker.Unlock();
					});
			}
			else
			{
				Tween.Delay(delay + duration - 0.5f, () =>
				{
					m_MovingOut = false;
					m_transitionGameObject.SetActive(false);

					if (onComplete != null)
						onComplete();

					TouchLocker.Unlock();
				}).RealTime.Start();
			}
		}
	}
}
