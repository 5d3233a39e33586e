/*
 * Holds what an item costs and requires before it can be bought or built, and how long it takes to
 * create. IsAffordable checks map presence, the disableCost flag, a required quest, player level
 * and required buildings; Buy repeats that check, prices with GetCoinsCost and deducts from the
 * game or premium balance on State.current. CreateTime shortens the configured time by the wonder
 * tower level and rounds it, and LastTimeToCoins scales the speed-up price by remaining time
 * against it. ToHashtable and SetHashtable convert to and from short-key Hashtables, and Init and
 * Copy reset or duplicate the fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Map;
using Game;
using Quests;
using static Game.Currency;

namespace Game
{
    [System.Serializable]
    public class Cost
    {
        /// <summary>
        /// Pairs a resource type with an amount; Clone returns a separate instance holding the same
        /// two values.
        /// </summary>
        [System.Serializable]
        public class CostItem
        {
            public ResourceType resourceType;
            public int count;

            public CostItem Clone()
            {
                CostItem clone = new CostItem();
                clone.resourceType = resourceType;
                clone.count = this.count;

                return clone;
            }
        }

        /// <summary>
        /// Backing value for CreateTime. It starts at 0 and takes createTime only when that field
        /// is positive, so a createTime of 0 or -1 leaves whatever value it last held.
        /// </summary>
        private int _createTime;

        /// <summary>
        /// Configured creation time, -1 by default. Read it through CreateTime, because that getter
        /// applies the wonder discount and rounding.
        /// </summary>
        [SerializeField]
        public int createTime = -1;

        public int CreateTime
        {
            get
            {
                if (createTime > 0)
                    _createTime = createTime;

                if (_createTime < 0)
                    _createTime = 0;

                int wonderEffectTime = 0;
                int value = 0;
                // The discount applies only when the controller has a max-level table, this cost
                // has not opted out through noUseWonderEffect, and the table holds a positive
                // level under b_wonderTower; otherwise the unscaled time is returned.
                if (Main.Instance.map.MapObjectsController.buildingsMaxLevel != null && !noUseWonderEffect && Main.Instance.map.MapObjectsController.buildingsMaxLevel.TryGetValue("b_wonderTower", out value) && value > 0)
                {
                    // Levels 1 to 4 cut the time by 5 percent per level and level 5 cuts it by 30
                    // percent; for example 7200 at level 2 becomes 6480.
                    switch (value)
                    {
                        case 1: wonderEffectTime = Mathf.RoundToInt((float)_createTime * 0.95f); break;
                        case 2: wonderEffectTime = Mathf.RoundToInt((float)_createTime * 0.9f); break;
                        case 3: wonderEffectTime = Mathf.RoundToInt((float)_createTime * 0.85f); break;
                        case 4: wonderEffectTime = Mathf.RoundToInt((float)_createTime * 0.8f); break;
                        case 5: wonderEffectTime = Mathf.RoundToInt((float)_createTime * 0.7f); break;
                    }

                    // Chooses the rounding step: 1 below 60, 60 up to 300, 300 while the unscaled
                    // time is under 86400, and 3600 otherwise. The last test reads _createTime
                    // rather than the scaled value.
                    int RoundedBy = 3600;
                    if (wonderEffectTime < 60)
                        RoundedBy = 1;
                    else
                        if (wonderEffectTime <= 300)
                        RoundedBy = 60;
                    else
                        if (_createTime < 86400)
                        RoundedBy = 300;

                    // Rounds to the nearest multiple of the step: 6480 with step 300 gives 21.6,
                    // which rounds to 22, so the result is 6600; 190 with step 60 gives 3.17, so
                    // the result is 180.
                    wonderEffectTime = Mathf.RoundToInt((float)wonderEffectTime / (float)RoundedBy) * RoundedBy;

                    return wonderEffectTime;
                }
                else
                {
                    return _createTime;
                }
            }
        }

        /// <summary>
        /// Store ordering. ToHashtable and SetHashtable force it to -1 whenever showInStore is
        /// false.
        /// </summary>
        public int sortNumber = -1;
        public bool showInStore;

        public int requiredUserLevel = 1;
        /// <summary>
        /// Base price, plus whether it is paid in game currency or premium currency.
        /// </summary>
        public Currency Currency = new Currency();
        [System.Serializable]
        public class Building
        {
            public MapObject building;
            public int level;
            public int userLevel;
            public int count = 1;
        }

        /// <summary>
        /// A surcharge rule: when the building count passed to GetCoinsCost equals countBuildings,
        /// addCoins is added to the base price.
        /// </summary>
        [System.Serializable]
        public class AddCoinsByBuildingCount
        {
            public int countBuildings = 0;
            public int addCoins = 0;
            public AddCoinsByBuildingCount Clone()
            {
                return new AddCoinsByBuildingCount() { countBuildings = this.countBuildings, addCoins = this.addCoins };
            }
        }

        /// <summary>
        /// Speed-up price for a full create time. A negative value makes CostInCoinsByTime and
        /// LastTimeToCoins return 0.
        /// </summary>
        [SerializeField]
        public SafeInt speedUpCostS = new SafeInt();
        [SerializeField]
        public SafeInt prestige;
        [SerializeField]
        public SafeInt bonusCoins;
        public float factorCreateTime = 1;
        public AddCoinsByBuildingCount[] addCoinsByBuildingCountList;

        public Building[] requiredBuildings;
        public string requiredQuestId;
        public SafeInt requiredPrestigeRank;
        public bool disableCost;

        /// <summary>
        /// Adds to the base price the addCoins of the first rule whose countBuildings equals
        /// buildingsCount, then stops. For base 100 and rules {3 → 50, 5 → 80}, a count of 5 gives
        /// 180 and a count of 4 gives 100. No rule applies while the controller's buildingsCount
        /// table is null.
        /// </summary>
        public int GetCoinsCost(int buildingsCount = 1)
        {
            int coins = Currency.Cost.Val;

            if (addCoinsByBuildingCountList == null)
            {
                // A null list is replaced by an empty array so that the loop and later
                // serialization can run.
                addCoinsByBuildingCountList = new AddCoinsByBuildingCount[0];
            }

            foreach (AddCoinsByBuildingCount addCoins in addCoinsByBuildingCountList)
            {
                if (Main.Instance.map.MapObjectsController.buildingsCount != null && buildingsCount == addCoins.countBuildings)
                {
                    coins += addCoins.addCoins;
                    break;
                }
            }

            return coins;
        }

        public bool noUseWonderEffect = false;

        /// <summary>
        /// A null or empty requiredQuestId imposes no condition; otherwise the quest must have been
        /// completed at least once.
        /// </summary>
        public bool QuestsPassed()
        {
            if (requiredQuestId != null && requiredQuestId.Length > 0)
            {
                if (GameQuestsSingleton.Instance.QuestsManager.GetQuestCompleteTotalCount(requiredQuestId) == 0)
                {
                    return false;
                }
            }

            return true;
        }

        public bool EnoughLevel()
        {
            return State.current.Level >= requiredUserLevel;
        }

        /// <summary>
        /// Compares only the base price with the balance of the matching currency, without the
        /// building-count surcharge that Buy charges.
        /// </summary>
        public bool TryBuy()
        {
            return (Currency.Cost.Val <= (Currency.Type == CurrencyType.Game ? State.current.GameCurrency.Val : State.current.PremiumCurrency.Val));
        }

        /// <summary>
        /// A positive result is the shortfall, and zero or negative means the balance is enough; a
        /// price of 120 against a balance of 100 in the chosen currency gives 20.
        /// </summary>
        public int GetDeficit()
        {
            int balance = (Currency.Type == CurrencyType.Game ? State.current.GameCurrency.Val : State.current.PremiumCurrency.Val);
            return Currency.Cost.Val - balance;
        }

        /// <summary>
        /// Each required entry needs some map object with the same identifier whose current level
        /// is at least the required level; a null or empty requiredBuildings passes. The count
        /// field is not read here.
        /// </summary>
        public bool EnoughBuildings()
        {
            if (requiredBuildings != null)
            {
                List<MapObject> buildings = Map.Map.Instance.MapObjectsController.mapObjects;
                foreach (Building building in requiredBuildings)
                {
                    if (!buildings.Exists(
                            delegate (MapObject o)
                            {
                                return (o.identifier == building.building.identifier) && !(o.currentLevel.level < building.level);
                            }))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks unlock conditions only, not the balance. It returns false while no map instance
        /// exists or the cost is disabled; the quest, level and building checks then run in that
        /// order and stop at the first failure.
        /// </summary>
        public bool IsAffordable(int count = 1)
        {
            if (Map.Map.Instance == null)
                return false;

            if (disableCost)
                return false;

            return QuestsPassed() && EnoughLevel() && EnoughBuildings();
        }

        /// <summary>
        /// Runs the IsAffordable check, then prices with GetCoinsCost(count), so count is matched
        /// against the surcharge rules. The balance is reduced only when it covers the price, and a
        /// false return leaves it unchanged.
        /// </summary>
        public bool Buy(int count = 1)
        {
            if (!IsAffordable(count))
            {
                return false;
            }

            int price = GetCoinsCost(count);

            // A price of zero or less is free: nothing is deducted and the purchase succeeds.
            if (price > 0)
            {
                if (Currency.Type == CurrencyType.Game)
                {
                    if (State.current.GameCurrency.Val >= price)
                    {
                        State.current.GameCurrency -= price;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (State.current.PremiumCurrency.Val >= price)
                    {
                        State.current.PremiumCurrency -= price;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        public bool CancelBuy(float count = 1)
        {
            return true;
        }

        /// <summary>
        /// Full speed-up price, or 0 when speedUpCostS is negative.
        /// </summary>
        public int CostInCoinsByTime
        {
            get
            {
                if (speedUpCostS.Val > -1)
                {
                    return speedUpCostS.Val;
                }
                return 0;
            }
        }
        /// <summary>
        /// Prices the remaining time as a share of the rounded create time and rounds up: with
        /// speedUpCostS 30, time 900 and a rounded time of 3600, 30 × 0.25 = 7.5, which gives 8.
        /// </summary>
        public int LastTimeToCoins(int time)
        {
            if (speedUpCostS.Val > -1)
            {
                int wonderEffectTime = 0;
                // b is true when the max-level table holds a positive level under the wonder key.
                // Its negation goes to Misc.RoundTime together with CreateTime, which already
                // carries the wonder discount.
                bool b = Main.Instance.map.MapObjectsController.buildingsMaxLevel != null && Main.Instance.map.MapObjectsController.buildingsMaxLevel.TryGetValue("wonder", out wonderEffectTime) && wonderEffectTime > 0;
                int roundedTime = Misc.RoundTime(CreateTime, !b);

                return Mathf.CeilToInt((float)speedUpCostS.Val * ((float)time / (float)roundedTime));
            }
            else
                return 0;
        }

        /// <summary>
        /// Resets the store, price, requirement and reward fields to empty defaults.
        /// requiredUserLevel, createTime, factorCreateTime, disableCost and noUseWonderEffect keep
        /// their values.
        /// </summary>
        public void Init()
        {
            this.showInStore = false;
            this.sortNumber = -1;
            this.Currency = new Currency();
            this.addCoinsByBuildingCountList = new AddCoinsByBuildingCount[0];
			this.requiredBuildings = new Building[0];
			this.requiredQuestId = string.Empty;
            this.requiredPrestigeRank = new SafeInt(0);
            this.speedUpCostS = new SafeInt(0);
            this.prestige = new SafeInt(0);
            this.bonusCoins = new SafeInt(0);
        }

        /// <summary>
        /// Writes into the existing Currency object, so Currency must not be null, and b's
        /// surcharge list and SafeInt fields must not be null either. Surcharge rules are cloned
        /// one by one and SafeInt values are rebuilt from their Val; requiredBuildings is left as
        /// it was.
        /// </summary>
        public void Copy(Cost b)
        {
            this.showInStore = b.showInStore;
            this.sortNumber = b.sortNumber;
            this.requiredUserLevel = b.requiredUserLevel;
            this.Currency.Cost = new SafeInt(b.Currency.Cost.Val);
            this.Currency.Type = b.Currency.Type;

            this.addCoinsByBuildingCountList = new AddCoinsByBuildingCount[b.addCoinsByBuildingCountList.Length];
            for (int i = 0; i < this.addCoinsByBuildingCountList.Length; i++)
            {
                this.addCoinsByBuildingCountList[i] = b.addCoinsByBuildingCountList[i].Clone();
            }
            this.requiredQuestId = b.requiredQuestId;
            this.requiredPrestigeRank = b.requiredPrestigeRank;
            this.disableCost = b.disableCost;
            this.factorCreateTime = b.factorCreateTime;
            this.noUseWonderEffect = b.noUseWonderEffect;
            this.createTime = b.createTime;
            this.speedUpCostS = new SafeInt(b.speedUpCostS.Val);
            this.prestige = new SafeInt(b.prestige.Val);
            this.bonusCoins = new SafeInt(b.bonusCoins.Val);
		}

        /// <summary>
        /// Uses short keys and stores SafeInt fields as their ToString text. The surcharge rules
        /// are flattened into one list of alternating addCoins and countBuildings, so rules {3 →
        /// 50, 5 → 80} become [50, 3, 80, 5]. requiredBuildings is not written.
        /// </summary>
        public Hashtable ToHashtable()
        {
            Hashtable ht = new Hashtable();

            ht["sis"] = showInStore;
            ht["sn"] = showInStore ? sortNumber : -1;
            ht["rul"] = requiredUserLevel;
            ht["currency"] = Currency.ToHashtable();

            ArrayList bcl = new ArrayList();
            if (addCoinsByBuildingCountList == null)
            {
                addCoinsByBuildingCountList = new AddCoinsByBuildingCount[0];
            }

            for (int i = 0; i < addCoinsByBuildingCountList.Length; i++)
            {
                AddCoinsByBuildingCount add = (AddCoinsByBuildingCount)addCoinsByBuildingCountList[i];
                bcl.Add(add.addCoins);
                bcl.Add(add.countBuildings);
            }

            ht["bcl"] = bcl;
            ht["rqi"] = requiredQuestId;
            ht["rpr"] = requiredPrestigeRank.ToString();
            ht["dc"] = disableCost;
            ht["fct"] = factorCreateTime;
            ht["nuwe"] = noUseWonderEffect;
            ht["ct"] = createTime;
            ht["sucs"] = speedUpCostS.ToString();
            ht["p"] = prestige.ToString();
            ht["bc"] = bonusCoins.ToString();
            return ht;
        }

        /// <summary>
        /// sis is read before sn because the sort number is kept only when showInStore is true.
        /// Keys rul, dc, fct, nuwe, ct, sucs and p must be present, since their values are read
        /// with ToString. The keys rqi, rpr and bc are optional and fall back to an empty id and
        /// zeros.
        /// </summary>
        public void SetHashtable(Hashtable ht)
        {
            if (ht["sis"] != null)
                showInStore = bool.Parse(ht["sis"].ToString());
            if (ht["sn"] != null)
                sortNumber = showInStore ? int.Parse(ht["sn"].ToString()) : -1;

            requiredUserLevel = int.Parse(ht["rul"].ToString());

            if (ht.ContainsKey("currency"))
            {
                Currency.SetHashtable((Hashtable)ht["currency"]);
            }

            ArrayList bcl = (ArrayList)ht.Get<System.Collections.ArrayList>("bcl");
            addCoinsByBuildingCountList = new AddCoinsByBuildingCount[bcl.Count / 2];
            int j = 0;

            // Rebuilds the rules from consecutive pairs, first addCoins and then countBuildings,
            // in the order ToHashtable writes them.
            for (int i = 0; i < bcl.Count; i += 2)
            {
                AddCoinsByBuildingCount add = new AddCoinsByBuildingCount();
                add.addCoins = int.Parse(bcl[i].ToString());
                add.countBuildings = int.Parse(bcl[i + 1].ToString());
                addCoinsByBuildingCountList[j] = add;
                j++;
            }

            if (ht["rqi"] != null)
                requiredQuestId = ht["rqi"].ToString();
            else
                requiredQuestId = string.Empty;


            if (ht["rpr"] != null)
                SafeInt.TryParse(ht["rpr"].ToString(), out requiredPrestigeRank);
            else
                requiredPrestigeRank = new SafeInt(0);

            disableCost = bool.Parse(ht["dc"].ToString());
            factorCreateTime = float.Parse(ht["fct"].ToString());
            noUseWonderEffect = bool.Parse(ht["nuwe"].ToString());
            createTime = int.Parse(ht["ct"].ToString());
            SafeInt.TryParse(ht["sucs"].ToString(), out speedUpCostS);
            SafeInt.TryParse(ht["p"].ToString(), out prestige);

            if (ht["bc"] != null)
                SafeInt.TryParse(ht["bc"].ToString(), out bonusCoins);
            else
                bonusCoins = new SafeInt(0);
        }
    }
}
