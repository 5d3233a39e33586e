/*
 * Puzzle popup above a minion that works with the HUD follow button. When the popup becomes active
 * and is not on screen, the follow button starts tracking it as a Puzzle target; disabling or
 * destroying it stops the tracking. Taps are accepted only while the HUD quests button is enabled
 * and no special-citizen scene is playing; they play a click sound and a scale animation and then
 * run the callback.
 */
using System;
using System.Collections;
using Map.Prizes;
using uGui;
using UnityEngine;
using Quests;

namespace Map.Minions
{
    public class PopupPuzzleTouch : PopupTouch
    {
        [SerializeField, Tooltip("Root with all popup elements")]
        private GameObject _rootObjects;
        
        public GameObject[] m_CloudAnimationGO;
        public SpriteRenderer m_StarSprite;
        public SpriteRenderer m_CheckSprite;
        [SerializeField] private Animator m_Animator;
        [SerializeField] public Animator m_scaleAnimation;
        public PopupVisible m_PopupVisible;

        public event Action OnPopupHidden;
       
        public override void OnClick()
        {
            // The enabled state of the quests button doubles as the switch for whether this popup
            // accepts taps.
            if (Singleton<SpecialCitizensController>.Instance.IsPlaying || !Singleton<Map>.Instance.m_HUD.m_QuestsButton.AttachedButton.enabled)
                return;
            Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();
            SoundManager.PlaySFX("click", false, 0f, float.MaxValue, float.MaxValue, default, null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            SetScaleTrigger("pop_touch");
            if (clickCallback != null)
                clickCallback();
        }

        private IEnumerator WaitOneFrameAndTryStartFollowing()
        {
            // A zero-second wait resumes on a later frame, so the renderer's visibility has been
            // updated before it is read.
            yield return new WaitForSeconds(0f);
            if (!m_PopupVisible.GetComponent<Renderer>().isVisible)
                Singleton<Map>.Instance.m_HUD.FollowButton.StartFollowing(gameObject, FollowButtonLogic.FollowingButtonType.Puzzle);
        }

        public void SetScaleTrigger(string _send)
        {
            m_scaleAnimation.SetTrigger(_send);
        }

        private void OnEnable()
        {
            StartCoroutine(WaitOneFrameAndTryStartFollowing());
        }

        private void OnDisable()
        {
            Singleton<Map>.Instance.m_HUD.FollowButton.StopFollowing();
        }

        private void OnDestroy()
        {
            Singleton<Map>.Instance.m_HUD.FollowButton.StopFollowing();
        }

        public void Hide()
        {
            // Deactivating runs OnDisable first, which stops the follow button before listeners of
            // OnPopupHidden are notified.
            gameObject.SetActive(false);

            if (OnPopupHidden != null)
                OnPopupHidden();
        }

        public void Show()
        {
            // In the alien state the popup is never activated.
            if (!Game.State.current.isAlien)
                gameObject.SetActive(true);
        }
    }
}
