/*
 * Runs a chest-style reward popup. SetReward maps reward kinds to eight serialized display slots
 * and shows only the slots whose amount is non-zero. It then opens the window and stores the
 * completion handler. SetOpenChest opens the chest and fans the shown slots out in a row. StartFly
 * hides the chest and runs the handler, which applies the reward unless told not to, closes the
 * window and calls the caller's callback. SetReward must run first, since it sets animator,
 * rewards and rewardsDict.
 */
using DG.Tweening;
using static Map.Store.Coins;
using Standard_Assets.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Map.Store.Coins.Item;

namespace Game.Windows.UnityGui
{
    public class CommonRewardWindow : MonoBehaviour
    {
        [Header("chest: animation root and childs")]
        [Space(10)]
        [SerializeField]
        [Header("reward fly button")]
        GameObject GetRewardButton;

        [Space(15)]
        [SerializeField]
        [Header("Title")]
        Text ChestLabel;

        [SerializeField]
        [Space(15)]
        ChestController _chestController;

        string m_TitleLocalize = string.Empty;
        Animator animator;
        AnimTrigger _animTrigger;
        WindowAnimationController _windowAnimationController;
        public Action m_rewardsFlyComplete;
        int m_rewardQuantity = 0;
        EffectPlacer m_effectPlacer;
        [SerializeField, Tooltip("маска затемнения")]
        GameObject m_MaskArea;
        [SerializeField]
        GameObject m_Fade;
        [SerializeField]
        GameObject flyStart;
        int flyAmount = 0;
        [SerializeField]
        RewardParams[] rewardParams;
        Dictionary<RewardName, RewardParams> rewardsDict;

        Map.Store.Coins.Item.Reward rewards;
        /// <summary>
        /// Set on application quit so the completion handler skips applying rewards and closing
        /// windows during shutdown.
        /// </summary>
        bool m_ApplicattionIsQuitting = false;

        /// <summary>
        /// Runs on every SetReward call, re-reading the parent components and replaying the show
        /// trigger each time.
        /// </summary>
        void Init()
        {
            m_effectPlacer = GetComponent<EffectPlacer>();
            m_MaskArea.SetActive(true);
            m_Fade.SetActive(true);
            flyStart.SetActive(false);
            animator = GetComponentInParent<Animator>();
            animator.SetTrigger("showChest");
            _windowAnimationController = GetComponentInParent<WindowAnimationController>();
        }

        void Update()
        {
        }
        void OnApplicationQuit()
        {
            m_ApplicattionIsQuitting = true;
        }

        Action takeReward;
        public void SetReward(Map.Store.Coins.Item.Reward r, string LocalizeLabel, Action takeReward = null, bool _applyReward = true)
        {
            Init();
            // Built once and reused by later SetReward calls; an array shorter than eight would
            // throw here.
            if (rewardsDict == null)
            {
                rewardsDict = new Dictionary<RewardName, RewardParams>();
                rewardsDict.Add(RewardName.coin, rewardParams[0]);
                rewardsDict.Add(RewardName.dust, rewardParams[1]);
                rewardsDict.Add(RewardName.heart_infinite, rewardParams[2]);
                rewardsDict.Add(RewardName.Bonus_sladge, rewardParams[3]);
                rewardsDict.Add(RewardName.Bonus_001, rewardParams[4]);
                rewardsDict.Add(RewardName.Bonus_002, rewardParams[5]);
                rewardsDict.Add(RewardName.Bonus_003, rewardParams[6]);
                rewardsDict.Add(RewardName.heart, rewardParams[7]);
            }

            rewards = r;
            // Assigns the field from the parameter of the same name; the closure below captures
            // the parameter itself.
            this.takeReward = takeReward;

            m_TitleLocalize = string.Empty;
            ChestLabel.text = LocalizeLabel;

            //hide button
            GetRewardButton.SetActive(false);

            //check start anim
            flyStart.SetActive(false);

            // Needs rewards set first, since it reads every amount from it.
            SetRewardsStats();

            // Show new window
            WindowAnimationController _window = DialogsManager.GetWindowFSMUnityUI("CommonRewardWindow");
            _window.Show(0.43f);

            _animTrigger = AnimTrigger.openChest_prizes_1;
            animator.SetTrigger(_animTrigger.ToString());

            // Each SetReward replaces the handler, so a reused window runs only the latest one.
            m_rewardsFlyComplete = () =>
            {
                m_MaskArea.SetActive(false);
                m_Fade.SetActive(false);
                // The mask and fade above are cleared even during quit. Applying the reward,
                // hiding the window, reporting the close and the callback run only otherwise.
                if (!m_ApplicattionIsQuitting)
                {

                    if (_applyReward)
                    {
                        // Skipped when _applyReward is false; the window still closes and
                        // takeReward still runs.
                        RenvevoAdapter.instance.RewardApply(rewards);
                    }
                    _windowAnimationController.Hide(false);
                    _windowAnimationController.GetWindowTransform().gameObject.SetActive(false);
                    DialogsManager.OnSomeWindowClosed(nameof(CommonRewardWindow));
                    if (takeReward != null)
                    {
                        takeReward();
                    }
                }
            };

            // The button only becomes active once the window has finished its show animation.
            _windowAnimationController.OnEndShowWindow += () =>
            {
                GetRewardButton.SetActive(true);
            };
        }

        void SetRewardsStats()
        {
            // Recounted on each call; PlayRewardsAnim uses it to center the row.
            flyAmount = 0;
            foreach (KeyValuePair<RewardName, RewardParams> kvp in rewardsDict)
            {
                //get amount
                int amount = 0;
                if (kvp.Key.Equals(RewardName.coin))
                {
                    amount = rewards.coin_icon;
                }
                else if (kvp.Key.Equals(RewardName.dust))
                {
                    amount = rewards.dust_icon;
                }
                else if (kvp.Key.Equals(RewardName.heart_infinite))
                {
                    amount = rewards.heart_infinite_icon;
                }
                else if (kvp.Key.Equals(RewardName.Bonus_sladge))
                {
                    amount = rewards.Bonus_sladge;
                }
                else if (kvp.Key.Equals(RewardName.Bonus_001))
                {
                    amount = rewards.Bonus_001;
                }
                else if (kvp.Key.Equals(RewardName.Bonus_002))
                {
                    amount = rewards.Bonus_002;
                }
                else if (kvp.Key.Equals(RewardName.Bonus_003))
                {
                    amount = rewards.Bonus_003;
                }
                else if (kvp.Key.Equals(RewardName.heart))
                {
                    amount = rewards.heart_icon;
                }

                //set amount
                if (amount != 0)
                {
                    // A zero amount hides the slot, so PlayRewardsAnim, which moves only active
                    // slots, leaves it out of the row.
                    kvp.Value.gameObject.SetActive(true);
                    // Starts small at the center so the tweens in PlayRewardsAnim can grow it to
                    // full size and move it out.
                    kvp.Value.transform.localScale = Vector3.one * 0.2f;
                    kvp.Value.transform.localPosition = Vector3.zero;
                    kvp.Value.SetParam(kvp.Key, kvp.Key.Equals(RewardName.heart_infinite) ? TypeAmount.LocalizeAmount : TypeAmount.OneValue, amount);
                    flyAmount++;
                }
                else
                {
                    kvp.Value.gameObject.SetActive(false);
                }
            }
        }

        IEnumerator PlayRewardsAnim()
        {
            // The one-second wait delays the fan-out after the chest Open trigger.
            yield return new WaitForSeconds(1);

            //активируем старт анимацию
            flyStart.SetActive(true);
            //активируем кнопку
            GetRewardButton.SetActive(true);

            int _idx = 0;
            // Centers a row with 160-unit steps. With 3 shown rewards the offset is 160, so they
            // land at x = -160, 0 and 160, all at y = 220.
            float _offset = (160f * flyAmount) / 2f - 80f;

            foreach (KeyValuePair<RewardName, RewardParams> kvp in rewardsDict)
            {
                // activeSelf reflects SetRewardsStats, so only rewards with a non-zero amount take
                // a position index.
                if (kvp.Value.gameObject.activeSelf)
                {
                    iTween.MoveTo(kvp.Value.gameObject,
                           iTween.Hash("position", new Vector3(_idx * 160 - _offset, 220, 0),
                             "time", 1f,
                             "easetype", "easeOutExpo",
                             "islocal", true));
                    iTween.ScaleTo(kvp.Value.gameObject, Vector3.one, 0.5f);
                    _idx++;
                }
            }

        }

        public void SetOpenChest()
        {
            _chestController.SetTrigger("Open");
            // The coroutine runs on this component, so deactivating its GameObject stops the
            // fan-out midway.
            StartCoroutine(PlayRewardsAnim());
        }

        /// <summary>
        /// 'close' animation trigger in chest animatioin
        /// </summary>
        public void CloseChest()
        {
            _chestController.SetTrigger("Close");
        }

        public void StartFly()
        {
            // Hides the chest, removes the popup effect and resets the touch lock before the
            // completion handler runs; if no handler was set, only these hiding steps happen.
            animator.SetTrigger("hideChest");
            GetRewardButton.gameObject.SetActive(false);
            //hide popup reward
            m_effectPlacer.DestroyEffect();
            TouchLocker.Unlock(false);
            TouchLocker.Lock(0f);
            if (m_rewardsFlyComplete != null)
            {
                m_rewardsFlyComplete.Invoke();
            }
        }
    }
}
