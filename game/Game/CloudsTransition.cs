/*
 * Plays a cloud cover animation over the map and pairs it with camera zoom tweens. CloudsIn covers
 * the map by zooming out to the maximum pinch while the hide clip plays. CloudsOut snaps to
 * maximum pinch and zooms toward a target chosen from tutorial state or the current quest object.
 * The visible flag turns a call into a plain callback when the clouds are already in the requested
 * state. Touch and window locks taken for a transition are released in the OnFinal handlers or in
 * the fallback delay, which also clear the moving flags.
 */
using System;
using UnityEngine;

namespace Game
{
    public class CloudsTransition : MonoBehaviour
    {
        [SerializeField] Animator m_transitionAnimator;
        [SerializeField] AnimationClip m_transitionHideAnimation;
        [SerializeField] AnimationClip m_transitionShowAnimation;
        [SerializeField] GameObject m_transitionGameObject;

        /// <summary>
        /// The starting state is clouds shown: visible is true, so CloudsIn returns at once until
        /// CloudsOut has run.
        /// </summary>
        bool m_MovingIn = false;
        bool m_MovingOut = false;
        bool visible = true;

        public bool AreMovingIn { get { return m_MovingIn; } }
        public bool AreMovingOut { get { return m_MovingOut; } }
        /// <summary>
        /// Also true while the clouds simply cover the map, not only during a transition.
        /// </summary>
        public bool AreMoving { get { return visible || m_MovingIn || m_MovingOut; } }

        public void CloudsIn(System.Action onComplete = null, bool applyTouchLocker = true, bool applyWindowsLocker = true)
        {
            // Already covered: the callback runs synchronously, and no animation, lock or flag is
            // touched.
            if (visible)
            {
                if (onComplete != null)
                    onComplete();
                return;
            }

            m_MovingIn = true;
            // Set before the tween starts, so a second CloudsIn during the animation takes the
            // early-return path.
            visible = true;

            float delay = 0.1f;
            // The zoom lasts as long as the hide clip and starts after the 0.1 s delay, so the
            // camera and the clouds end together.
            float duration = m_transitionHideAnimation.length;

            // Each lock taken here is released in OnFinal under the same captured flag, keeping
            // locks and unlocks paired.
            if (applyTouchLocker)
                TouchLocker.Lock(-1f);

            if (applyWindowsLocker)
                WindowsLocker.Lock();

            m_transitionGameObject.SetActive(true);
            m_transitionAnimator.SetTrigger("TransitionHide");

            var map = Main.Instance.map;
            map.mapPanZoom.ZoomTo(map.mapPanZoom.pinchMax, Vector2.zero, duration, delay)
                .OnComplete(() =>
                {
                    if (onComplete != null)
                        onComplete();
                })
                .OnFinal(() =>
                {
                    m_MovingIn = false;

                    if(applyTouchLocker)
                        TouchLocker.Unlock();

                    if (applyWindowsLocker)
                        WindowsLocker.Unlock();
                });
        }

        public void CloudsOut(System.Action onComplete = null, bool applyTouchLocker = true, bool applyWindowsLocker = true)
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

            if (applyTouchLocker)
                TouchLocker.Lock(-1f);

            if (applyWindowsLocker)
                WindowsLocker.Lock();

            // The cloud object is switched off again only in the completion handlers below.
            m_transitionGameObject.SetActive(true);
			m_transitionAnimator.SetTrigger("TransitionShow");

            var map = Map.Map.Instance;

            // Read once up front; it chooses between the LongZoomTo and ZoomTo paths below.
            bool isTownBroken = map.IsTownBroken;

			// Starting from maximum pinch matches the zoomed-out view that CloudsIn leaves behind.
			map.mapPanZoom.SetPinch(map.mapPanZoom.pinchMax);

            Quests.IQuestObject questObject = null;
            Vector2 targetPosition;
            float pinch;
            float deleg;
			// The two map tutorials use a fixed cell, pinch 4.5 and length 7. Otherwise the target
			// is the current quest object and the pinch is 55% of the way from pinchMin to
			// pinchMax, e.g. 1 and 5 give 3.2. That zoom takes the show clip length minus 0.5 s.
			if (Tutorial.IsTutorialActive(Tutorial.Type.MapIntro))
            {
                targetPosition = map.Cell2WorldPosition(42, 64);
                pinch = 4.5f;
                deleg = 7f;
			}
			else if (Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback))
            {
                targetPosition = map.Cell2WorldPosition(42, 64);
                pinch = 4.5f;
                deleg = 7f;
			}
			else if (Tutorial.IsTutorialActive(Tutorial.Type.FirstQuestNew))
			{
                // This call also fills questObject, which the broken-town path later passes to
                // TryToFollowQuestObject.
                targetPosition = Quests.GameQuestsSingleton.Instance.QuestsManager.GetCurrentQuestObjectPosition(out questObject);
                pinch = Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, 0.55f);
                deleg = duration - 0.5f;
			}
			else
			{
                targetPosition = Quests.GameQuestsSingleton.Instance.QuestsManager.GetCurrentQuestObjectPosition(out questObject);
                pinch = Mathf.Lerp(map.mapPanZoom.pinchMin, map.mapPanZoom.pinchMax, 0.55f);
                deleg = duration - 0.5f;
            }

            // If a tween tagged zoom-to is already running, no zoom starts here; the branch below
            // only waits and then cleans up.
            if (!Tween.IsRunning("zoom-to"))
            {
                if (!isTownBroken)
                {
                    map.mapPanZoom
                    .LongZoomTo(pinch, targetPosition, deleg, delay)
                        .OnComplete(() =>
                        {
                            m_transitionGameObject.SetActive(false);

                            if (onComplete != null)
                                onComplete();
                        })
                        .OnFinal(() =>
                        {
                            m_MovingOut = false;

                            if (applyTouchLocker)
                                TouchLocker.Unlock();

                            if (applyWindowsLocker)
                                WindowsLocker.Unlock();
                        });
                }
                else
                {
                    var questsManager = Quests.GameQuestsSingleton.Instance.QuestsManager;
                    // Captured now, so the follow call after the zoom uses the quest that was
                    // current when the transition began.
                    Quests.PuzzleQuest currentQuest = questsManager.CurrentQuest;
                    map.mapPanZoom
                        .ZoomTo(pinch, targetPosition, deleg, delay)
                        .OnComplete(() =>
                        {
                            m_transitionGameObject.SetActive(false);

                            if (onComplete != null)
                                onComplete();
                        })
                        .OnFinal(() =>
                        {
                            m_MovingOut = false;

                            if (applyTouchLocker)
                                TouchLocker.Unlock();

                            if (applyWindowsLocker)
                                WindowsLocker.Unlock();

                            // The map follows the quest object only after input has been unlocked.
                            map.TryToFollowQuestObject(currentQuest, questObject);
                        });
                }
            }
            else
			{
				// The wait is 0.1 s plus the clip length minus 0.5 s, the same total as the
				// non-tutorial zoom. Unlike the zoom paths, the callback runs here before the
				// locks are released.
				Tween.Delay(delay + duration - 0.5f, () =>
				{
					m_MovingOut = false;
					m_transitionGameObject.SetActive(false);

					if (onComplete != null)
						onComplete();

					if (applyTouchLocker)
						TouchLocker.Unlock();

					if (applyWindowsLocker)
						WindowsLocker.Unlock();
				}).RealTime.Start();
			}
		}
	}
}
