/*
 * Shows one day of a daily bonus. Open plays an animator trigger named after the DailyAnimation
 * value and keeps the prefab, roots and model. CreateReward clones a row and one reward view per
 * model reward, and StartFly flies those views off and calls back once all have landed. Clear
 * destroys them so the day can be rebuilt. isCreated gates Open and CreateReward, so the order is
 * Open, CreateReward, StartFly, then Clear before reuse.
 */
using Game.Windows.UnityGui;
using Map.Daily;
using Map.Prizes;
using static Map.Store.Coins;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Map.Daily.DailyBonusDescription;

public class DayParam : MonoBehaviour
{
    [SerializeField]
    GameObject _openBonus;

    [SerializeField]
    GameObject _closeBonus;

    [SerializeField]
    Transform _rewardPosition;

    [SerializeField]
    GameObject _dayPopup;

    GameObject _horizontalRoot;
    DailyBonusDescription model;
    Transform flyEffectRoot;

    /// <summary>
    /// Serialized, so a value set in the inspector also decides whether Open and CreateReward run
    /// at all.
    /// </summary>
    [SerializeField]
    bool isCreated = default;

    struct Container
    {
        public DailyBonusRewardParams _RewardParam;
        public ChestReward _ChestReward;
    }

    [SerializeField]
    List<Container> _flyRewards = new List<Container>();
    RewardParams _dayReward;
    Transform rewardRoot;
    Animator animator;

    private void OnEnable()
    {
        // Re-shows the popup each time the object is enabled; Open hides it again.
        _dayPopup.gameObject.SetActive(true);
    }

    public enum DailyAnimation
    {
        Open,
        Force
    }

    public void Open(RewardParams _dailyRewardParam, GameObject _horizontalRoot, Transform rootRewards, DailyBonusDescription _dailyBonusDescription, Transform animationController, DailyAnimation _animation)
    {
        if (isCreated)
        {
            return;
        }

        animator = this.GetComponent<Animator>();
        // The trigger name is the enum name, so the Animator needs triggers called "Open" and
        // "Force".
        animator.SetTrigger(_animation.ToString());

        _dayPopup.gameObject.SetActive(false);

        _dayReward = _dailyRewardParam;
        model = _dailyBonusDescription;
        this._horizontalRoot = _horizontalRoot;
        flyEffectRoot = animationController;
        rewardRoot = rootRewards;
    }

    public void CreateReward()
    {
        if (isCreated)
        {
            return;
        }

        // Replaces the prefab reference with its clone, so later Destroy calls on _horizontalRoot
        // remove the clone, not the prefab.
        _horizontalRoot = Instantiate(_horizontalRoot, _rewardPosition.position, Quaternion.identity, rewardRoot);
        isCreated = true;

        for (int i = 0; i < model._DailyReward.Count; i++)
        {
            GameObject _param = Instantiate(_dayReward.gameObject, _rewardPosition.position, Quaternion.identity, _horizontalRoot.transform);
            // Infinite hearts use a localized amount label; every other reward shows its plain
            // count.
            TypeAmount _type = (model._DailyReward[i].Reward == RewardBase.StoreReward.heart_infinite ? TypeAmount.LocalizeAmount : TypeAmount.OneValue);
            var _rewardParam = _param.GetComponent<DailyBonusRewardParams>();
            _rewardParam.SetParam(model._DailyReward[i].SpriteID, model._DailyReward[i].countS.Val.ToString(), _type);
            var _rewardChest = _param.GetComponent<ChestReward>();
            // Stays off until StartFly, so the chest logic is idle while the reward sits in the
            // row.
            _rewardChest.enabled = false;
            _flyRewards.Add(new Container()
            {
                _RewardParam = _rewardParam,
                _ChestReward = _rewardChest
            });
        }
    }

    public void Close()
    {
        if (_rewardPosition != null)
        {
            Destroy(_horizontalRoot);
        }

        _openBonus.SetActive(false);
        _closeBonus.SetActive(true);
    }

    public void StartFly(Action complete)
    {
        // Every completion handler shares this one counter. With 3 rewards, complete runs on the
        // third landing; with none, it never runs.
        int endFly = 0;

        for (int i = 0; i < _flyRewards.Count; i++)
        {
            _flyRewards[i]._RewardParam.transform.SetParent(flyEffectRoot);
            _flyRewards[i]._ChestReward.enabled = true;
            _flyRewards[i]._RewardParam.Hide(true);

            var rewardTarget = model.FlyRewards(model._DailyReward[i].Reward);
            _flyRewards[i]._ChestReward.SetTarget(rewardTarget.GetPrizeTarget() as RectTransform, rewardTarget.GetEffectRoot());
            _flyRewards[i]._ChestReward.Collect();
            _flyRewards[i]._ChestReward.complete += () =>
            {
                endFly++;

                if (endFly == model._DailyReward.Count)
                    complete();
            };
        }
    }

    public void Clear()
    {
        isCreated = false;
        Destroy(_horizontalRoot);
        // Views are destroyed one by one because StartFly moves them out from under
        // _horizontalRoot; the null check skips views Unity has already destroyed.
        for (int i = 0; i < _flyRewards.Count; i++)
        {
            if (_flyRewards[i]._RewardParam != null)
            {
                Destroy(_flyRewards[i]._RewardParam.gameObject);
            }
        }
        _flyRewards.Clear();
    }
}
