/*
 * Describes a daily bonus as a list of rewards. It round-trips through a Hashtable whose "Rewards"
 * key holds an ArrayList with one Hashtable per reward. A new instance starts with a single coin
 * reward of count zero.
 */
namespace Map.Daily {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class DailyBonusDescription : RewardBase
    {
        public List<Rewards> _DailyReward;

        /// <summary>
        /// This field is excluded from Unity serialization and is not written by ToHashtable.
        /// </summary>
        [NonSerialized]
        public bool fold;

        public DailyBonusDescription()
        {
            _DailyReward = new List<Rewards>()
            {
                new Rewards() {
                    Reward = StoreReward.coin,
                    countS = new SafeInt(0),
                    SpriteID = string.Empty
                }
            };

        }

        public Hashtable ToHashtable()
        {
            Hashtable H = new Hashtable();
            ArrayList result = new ArrayList();
            for (int i = 0; i < _DailyReward.Count; i++)
                result.Add(_DailyReward[i].ToHashtable());
            H["Rewards"] = result;
            return H;
        }

        public void SetHashtable(Hashtable ht)
        {
            // If "Rewards" is missing or is not an ArrayList, the current list is kept as it is,
            // including the default coin entry.
            ArrayList arrayList = ht["Rewards"] as ArrayList;
            if (arrayList != null)
            {
                // A present list replaces the old rewards rather than adding to them.
                _DailyReward = new List<Rewards>();
                foreach (object obj in arrayList)
                {
                    RewardBase.Rewards reward;
                    reward = new RewardBase.Rewards();
                    reward.SetHashtable(obj as Hashtable);
                    _DailyReward.Add(reward);
                }
            }
        }
    }
}
