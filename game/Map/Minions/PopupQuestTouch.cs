/*
 * Quest popup above a minion that flies reward stars from the HUD star counter to a target on the
 * popup. A tap either starts the star-alert tutorial, while the current quest still has unfinished
 * levels, or starts FlyStar with one star per quest level and locks touches. FlyStar spawns the
 * stars one at a time while counting the HUD label down, and when the last star lands
 * ActionComplete plays the closing animation, unlocks touches and runs the callback. Visibility
 * tracking with the HUD follow button works as in the puzzle popup, but with the Star type.
 */
using System;
using System.Collections;
using Map.Prizes;
using uGui;
using UnityEngine;
using Quests;

namespace Map.Minions
{
    public class PopupQuestTouch : PopupTouch
    {
        [SerializeField, Tooltip("Root with all popup elements")]
        private GameObject _rootObjects;
        
        public GameObject[] m_CloudAnimationGO;
        public SpriteRenderer m_StarSprite;

        public TMPro.TextMeshPro m_LevelsCount;
        
        public bool ShowParticles = false;
        
        [SerializeField]
        private Animator m_Animator;

        [SerializeField]
        public Animator m_scaleAnimation;
        
        public PopupVisible m_PopupVisible;
        private bool _isFirstShow = true;
        private bool m_IsClickSimulated;
        /// <summary>
        /// True from the start of FlyStar until ActionComplete finishes; it stops a second flight
        /// from starting.
        /// </summary>
        private bool IsStarFly;

        public event Action OnPopupHidden;
       
        public override void OnClick()
        {
            if (Singleton<SpecialCitizensController>.Instance.IsPlaying || !Singleton<Map>.Instance.m_HUD.m_QuestsButton.AttachedButton.enabled)
                return;
            Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();
            SoundManager.PlaySFX("click", false, 0f, float.MaxValue, float.MaxValue, default, null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            SetScaleTrigger("pop_touch");
            
            var canvas = Singleton<Map>.Instance.m_HUD.m_QuestStarsButton.transform.parent;
            var screenPoint = canvas.GetChild(1).position; // 1 = point for star, change if see something strange
            var target = GetComponent<PrizeTarget>().GetPrizeTarget();
            var _effectRoot = GetComponent<PrizeTarget>().GetEffectRoot();
            var questsManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;
            var counter = canvas.GetComponent<QuestStarsCounter>();
            
            
            // Example: with 2 of 3 levels done, the tap only starts the tutorial and no stars fly.
            if (questsManager.CurrentQuest.DoneLevelsCount < questsManager.CurrentQuest.Levels.Count && !IsStarFly)
            {
                Tutorial.StartInfinityTutorial(Tutorial.Type.StarAlert);
                return;
            }
            
            // Touches stay locked until ActionComplete calls Unlock after the last star lands.
            StartCoroutine(FlyStar(screenPoint, questsManager.CurrentQuest.Levels.Count, counter, target, _effectRoot));
            TouchLocker.Lock();
        }
 
        private IEnumerator FlyStar(Vector3 createPoint, int getLevelTotal, QuestStarsCounter counter, Transform target, Transform _effectRoot)
        {
            if(IsStarFly)
                yield break;
            // Counts the stars still in flight; the completion handler of each star decrements it.
            var flyComplete = getLevelTotal;
            // The label is read back as a number with its thousands separators removed, so "1,250"
            // becomes 1250.
            var starCount = int.Parse(counter.m_label.text.Replace(",", string.Empty));
            IsStarFly = true;
            Debug.LogError("Flystar");

            // With 3 levels this loop spawns 3 stars 0.2 seconds apart, and the label drops by one
            // with each star, for example from 1250 to 1247.
            while (getLevelTotal > 0)
            {
                Star _startRewards = Singleton<Map>.Instance.prizes.Create(createPoint, "star")  as Star;
                _startRewards.SetTarget(target, _effectRoot);
                _startRewards.Collect();
                starCount -= 1; 
                getLevelTotal -= 1;  
                counter.m_label.text = starCount.ToString();
                yield return new WaitForSeconds(0.2f);
                // The handler is attached after the 0.2-second wait. Only the star whose
                // completion brings flyComplete to zero starts ActionComplete.
                _startRewards.complete += () =>
                {
                    flyComplete -= 1;
                    SetScaleTrigger("pop_touch");
                    
                    if (flyComplete != 0)
                        return;
                    // ActionComplete runs on the CoroutineManager rather than on this popup, so it
                    // does not depend on this object staying active.
                    MonoSingleton<CoroutineManager>.Instance.StartCoroutine(ActionComplete());
                };
            }
        }
        
        /// <summary>
        /// Waits 0.2 seconds, plays the pop-out scale and activation-down triggers, and then waits
        /// 0.3 seconds before clearing the flight flag, unlocking touches and running the callback.
        /// </summary>
        public IEnumerator ActionComplete()
        {
            yield return new WaitForSeconds(0.2f);
            SetScaleTrigger("pop_out");
            m_Animator.SetTrigger("popup_activ_down");
            yield return new WaitForSeconds(0.3f);
            IsStarFly = false;
            TouchLocker.Unlock();
            if (clickCallback != null)
                clickCallback();
        }
        
        private IEnumerator WaitOneFrameAndTryStartFollowing()
        {
            yield return new WaitForSeconds(0f);
            if (!m_PopupVisible.GetComponent<Renderer>().isVisible)
                Singleton<Map>.Instance.m_HUD.FollowButton.StartFollowing(gameObject, FollowButtonLogic.FollowingButtonType.Star);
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
            gameObject.SetActive(false);

            if (OnPopupHidden != null)
                OnPopupHidden();
        }

        public void Show()
        {
            if (!Game.State.current.isAlien)
                gameObject.SetActive(true);
        }
    }
}
