/*
 * Represents store rewards as kind-and-count pairs, grants them to the game state and picks the
 * HUD element that a reward flies to. Rewards converts to and from a Hashtable for storage, and
 * InitReward creates a default list holding one zero-count coin reward. RewardsApply adds each
 * entry to the matching counter of the current or player state. FlyRewards returns the PrizeTarget
 * component for a reward kind.
 */
using Adapters;
using Game;
using Game.Windows.UnityGui;
using Map;
using Map.Store;
using Newtonsoft.Json;
using Quests;
using Server;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Базовый класс наград.
/// </summary>
public class RewardBase
{
    #region SubClasses And Enums.
       /// <summary>
    /// Награда.
    /// </summary>
    [Serializable]
    public struct Rewards
    {
        /// <summary>
        /// Название награды.
        /// </summary>
        public StoreReward Reward;

        /// <summary>
        /// Количество.
        /// </summary>
        public SafeInt countS;

        /// <summary>
        /// Id спрайта.
        /// </summary>
        public string SpriteID;

        /// <summary>
        /// Преобразовать в ключ-значение.
        /// </summary>
        /// <returns>Хэш-таблица.</returns>
        public Hashtable ToHashtable()
        {
            var ht = new Hashtable();
            // The kind is stored as the enum's integer value, so reordering or inserting
            // StoreReward members changes what saved tables mean.
            ht["RewardName"] = (int)Reward;
            ht["countS"] = countS.ToString();
            // SpriteID is written only when it is set, so tables for rewards without a sprite have
            // no such key.
            if (!string.IsNullOrEmpty(SpriteID))
            {
                ht["SpriteID"] = SpriteID;
            }
            return ht;
        }

        /// <summary>
        /// Установить значения из таблицы.
        /// </summary>
        /// <param name="h">Таблица.</param>
        public void SetHashtable(Hashtable h)
        {
            Reward = (StoreReward)int.Parse(h["RewardName"].ToString());
            SafeInt.TryParse(h["countS"].ToString(), out countS);
            // Without a SpriteID key the field keeps its current value. Rewards is a struct, so
            // calling this on a copy, such as a list element read by index, leaves the original
            // unchanged.
            if (h["SpriteID"] != null)
            {
                SpriteID = h["SpriteID"].ToString();
            }
        }
    }

    /// <summary>
    /// Перечисление наград.
    /// </summary>
    [Serializable]
    public enum StoreReward
    {
        Bonus_001,
        Bonus_002,
        Bonus_003,
        Bonus_sladge,
        coin,
        dust,
        heart,
        heart_infinite,
        Presige
    }
    #endregion

    #region Methods.
    /// <summary>
    /// Инициализация наград.
    /// </summary>
    /// <param name="storeRewards">Список наград.</param>
    public void InitReward(out List<Rewards> storeRewards)
    {
        // The out list always starts with a single coin reward of count 0 that uses sprite
        // "coin_icon".
        storeRewards = new List<Rewards>()
         {
             new Rewards() { Reward = StoreReward.coin, countS = new SafeInt(0), SpriteID = "coin_icon"},
         };

    }

    /// <summary>
    /// Применить награды.
    /// </summary>
    public void RewardsApply(List<Rewards> storeRewards)
    {
        // Entries are applied in list order and repeated kinds add up, e.g. two coin entries of 5
        // and 10 raise PremiumCurrency by 15.
        for (int i = 0; i < storeRewards.Count; i++)
        {
            switch (storeRewards[i].Reward)
            {
                case StoreReward.Bonus_001:
                    State.current.FirstStartingBonusCount += storeRewards[i].countS;
                    break;
                case StoreReward.Bonus_002:
                    State.current.SecondStartingBonusCount += storeRewards[i].countS;
                    break;
                case StoreReward.Bonus_003:
                    State.current.ThirdStartingBonusCount += storeRewards[i].countS;
                    break;
                case StoreReward.Bonus_sladge:
                    State.current.BombBonusCount += storeRewards[i].countS;
                    break;
                case StoreReward.coin:
                    State.current.PremiumCurrency += storeRewards[i].countS;
                    break;
                case StoreReward.dust:
                    State.current.GameCurrency += storeRewards[i].countS;
                    break;
                case StoreReward.heart:
                    // Hearts are granted by setting energy to the current amount plus the count,
                    // e.g. 3 plus 2 gives 5.
                    State.current.energyState.ChangeEnergy((int)(State.current.energyState.GetCurrentEnergy() + storeRewards[i].countS), false);
                    break;
                case StoreReward.heart_infinite:
                    // The count is passed as the argument to the infinite-energy call.
                    State.current.energyState.OnEnergyInfinity((int)storeRewards[i].countS);
                    break;
                case StoreReward.Presige:
                    // Prestige raises both the bonus total and the prestige value, then asks the
                    // ranks manager to check the rank.
                    State.player.BonusPrestige = (int)(State.player.BonusPrestige + storeRewards[i].countS);
                    State.player.Prestige = State.player.Prestige.Val + storeRewards[i].countS;
                    Singleton<GameQuestsSingleton>.Instance.PrestigeRanksManager.CheckRank(false);
                    break;
                default:
                    break;
            }
        }
    }

    public PrizeTarget FlyRewards(StoreReward Reward)
    {
        // The three numbered bonuses and the bomb bonus fly to the quests button, both heart kinds
        // fly to the life icon, dust flies to the dust button and coin flies to the coins button.
        // Presige has no case here, so it logs an error and returns null, as does any undefined
        // value.
        switch (Reward)
        {
            case StoreReward.Bonus_001:
              return  Map.Map.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
            case StoreReward.Bonus_002:
                return Map.Map.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
            case StoreReward.Bonus_003:
                return Map.Map.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
            case StoreReward.Bonus_sladge:
                return Map.Map.Instance.m_HUD.m_QuestsButton.GetComponent<PrizeTarget>();
            case StoreReward.heart:
                return Map.Map.Instance.m_HUD.m_LifeIconButton.GetComponent<PrizeTarget>();
            case StoreReward.heart_infinite:
                return Map.Map.Instance.m_HUD.m_LifeIconButton.GetComponent<PrizeTarget>();
            case StoreReward.dust:
                return Map.Map.Instance.m_HUD.m_DustButton.GetComponent<PrizeTarget>();
            case StoreReward.coin:
                return Map.Map.Instance.m_HUD.m_CoinsButton.transform.GetComponent<PrizeTarget>();          
            default:
                UnityEngine.Debug.LogError("PrizeTarget == null");
                break;
        }
        return null;
    }
    #endregion
}
