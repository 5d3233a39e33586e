/*
 * Holds one store offer as a serializable record nested inside an otherwise empty Coins component.
 * Each offer keeps prices, platform product IDs, a reward bundle and picture tables. It converts
 * to and from a Hashtable whose keys are short names such as "okp", "dest" and "sku". SetHashtable
 * reads the scalar keys that ToHashtable writes, and Init fills in neutral defaults. Copy takes
 * over another item's values, and GetAllRewards turns the bundle into currency amounts keyed by
 * PropType.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Game;
using Adapters;
using UnityEngine;
using UnityEngine.Purchasing;
using Quests;
using MatchGame;

namespace Map.Store
{
    public class Coins : MonoBehaviour
    {
        #region SubClasses.

        /// <summary>
        /// Plain data for one purchasable offer; CoinsSettings keeps a list of these sorted by
        /// index.
        /// </summary>
        [Serializable]
        public class Item
        {
            public int index;
            public int type;
            /// <summary>
            /// Amount kept as a SafeInt; it is written to tables as text and read back through
            /// SafeInt.TryParse.
            /// </summary>
            public SafeInt countS;
            public int regularPrice;
            public int okPrice;
            public string cost;
            public string id;
            public string androidID;
            public string iOSID;
            public string inAppPurchaseSKU;
            public string spriteName;
            public bool isFacebookLike;
            public string facebookPageId;
            public Reward rewards;
            public Hashtable pic_mall;
            public Hashtable pic_icon;
            public Hashtable pic_detail;
            public Hashtable pic_lostwin;
            public Hashtable pic_healthwin;
            public int limitation;
            public int restore;
            public string name = string.Empty;

            /// <summary>
            /// Reward counts per kind; as GetAllRewards shows, a zero or negative count means that
            /// kind is left out of the offer.
            /// </summary>
            [Serializable]
            public class Reward
            {
                public int coin_icon;
                public int dust_icon;
                public int heart_infinite_icon;
                public int Bonus_sladge;
                public int Bonus_001;
                public int Bonus_002;
                public int Bonus_003;
                public int heart_icon;
            }
            #region Method.
            /// <summary>
            /// Получить данные в табличном представлении.
            /// </summary>
            public Hashtable ToHashtable()
            {
                // The key for each field is fixed here and must match SetHashtable: okPrice is
                // "okp", id is "dest", inAppPurchaseSKU is "sku", spriteName is "sprite",
                // isFacebookLike is "isfbl" and facebookPageId is "fbpid". cost.ToString() needs a
                // non-null cost.
                return new Hashtable()
                {
                    ["index"] = index,
                    ["type"] = type,
                    ["count"] = countS.ToString(),
                    ["okp"] = okPrice,
                    ["regularPrice"] = regularPrice,
                    ["cost"] = cost.ToString(),
                    ["dest"] = id,
                    ["androidID"] = androidID,
                    ["iOSID"] = iOSID,
                    ["sku"] = inAppPurchaseSKU,
                    ["sprite"] = spriteName,
                    ["isfbl"] = isFacebookLike,
                    ["fbpid"] = facebookPageId,
                    ["limitation"] = limitation,
                    ["restore"] = restore,
                    ["name"] = name,
                    ["rewards"] = rewards,
                    ["pic_mall"] = pic_mall,
                    ["pic_icon"] = pic_icon,
                    ["pic_detail"] = pic_detail,
                    ["pic_lostwin"] = pic_lostwin,
                    ["pic_healthwin"] = pic_healthwin
                };

            }

            /// <summary>
            /// Установить табличные данные.
            /// </summary>
            /// <param name="ht">Набор данных.</param>
            public void SetHashtable(Hashtable ht)
            {
                // Every scalar key must be present. A missing key makes the indexer return null
                // and ToString throw, and a non-numeric value makes int.Parse or bool.Parse throw,
                // leaving the item only partly filled.
                index = int.Parse(ht["index"].ToString());
                type = int.Parse(ht["type"].ToString());
                SafeInt.TryParse(ht["count"].ToString(), out countS);

                okPrice = int.Parse(ht["okp"].ToString());
                regularPrice = int.Parse(ht["regularPrice"].ToString());

                cost = ht["cost"].ToString();
                id = ht["dest"].ToString();
                androidID = ht["androidID"].ToString();
                iOSID = ht["iOSID"].ToString();
                inAppPurchaseSKU = ht["sku"].ToString();
                spriteName = ht["sprite"].ToString();
                isFacebookLike = bool.Parse(ht["isfbl"].ToString());
                facebookPageId = ht["fbpid"].ToString();
                limitation = int.Parse(ht["limitation"].ToString());
                restore = int.Parse(ht["restore"].ToString());
                name = ht["name"].ToString();
                // Rewards come from a nested table whose keys are the Reward field names. A fresh
                // Reward replaces the old one, so any Reward field not read here stays zero.
                var rewardTable = ht.Get<Hashtable>("rewards");

                rewards = new Reward();
                rewards.coin_icon = int.Parse(rewardTable["coin_icon"].ToString());
                rewards.dust_icon = int.Parse(rewardTable["dust_icon"].ToString());
                rewards.heart_infinite_icon = int.Parse(rewardTable["heart_infinite_icon"].ToString());
                rewards.Bonus_sladge = int.Parse(rewardTable["Bonus_sladge"].ToString());
                rewards.Bonus_001 = int.Parse(rewardTable["Bonus_001"].ToString());
                rewards.Bonus_002 = int.Parse(rewardTable["Bonus_002"].ToString());
                rewards.Bonus_003 = int.Parse(rewardTable["Bonus_003"].ToString());

                // Picture tables are taken over as whole nested tables rather than parsed field by
                // field.
                pic_icon = ht.Get<Hashtable>("pic_icon"); ;
                pic_mall = ht.Get<Hashtable>("pic_mall"); ;
                pic_icon = ht.Get<Hashtable>("pic_icon"); ;
                pic_detail = ht.Get<Hashtable>("pic_detail"); ;
                pic_lostwin = ht.Get<Hashtable>("pic_lostwin"); ;
                pic_healthwin = ht.Get<Hashtable>("pic_healthwin"); ;
            }

            /// <summary>
            /// Инициализация параметров.
            /// </summary>
            public void Init()
            {
                // Neutral defaults for a blank offer: zero numbers, empty IDs, a display cost of
                // "0.99$", a Reward with all counts zero and empty picture tables.
                index = 0;
                type = 0;
                countS = new SafeInt(0);
                okPrice = 0;
                regularPrice = 0;
                cost = "0.99$";
                id = string.Empty;
                androidID = string.Empty;
                iOSID = string.Empty;
                inAppPurchaseSKU = string.Empty;
                spriteName = string.Empty;
                isFacebookLike = false;
                facebookPageId = string.Empty;
                limitation = 0;
                restore = 0;
                rewards = new Reward();
                pic_mall = new Hashtable();
                pic_icon = new Hashtable();
                pic_detail = new Hashtable();
                pic_lostwin = new Hashtable();
                pic_healthwin = new Hashtable();
            }

            /// <summary>
            /// Copy data from 'b'.
            /// </summary>
            /// <param name="b">Copy from source.</param>
            public void Copy(Item b)
            {
                index = b.index;
                type = b.type;
                // The count is rebuilt from b's value through a cast instead of assigning
                // b.countS.
                countS = (SafeInt)b.countS.Val;
                okPrice = b.okPrice;
                regularPrice = b.regularPrice;
                cost = b.cost;
                id = b.id;
                androidID = b.androidID;
                iOSID = b.iOSID;
                inAppPurchaseSKU = b.inAppPurchaseSKU;
                spriteName = b.spriteName;
                isFacebookLike = b.isFacebookLike;
                facebookPageId = b.facebookPageId;
                limitation = b.limitation;
                restore = b.restore;
                // Reward and the picture Hashtables are reference types, so afterwards both items
                // share the same instances and a change made through either one shows in both.
                rewards = b.rewards;
                pic_mall = b.pic_mall;
                pic_icon = b.pic_icon;
                pic_detail = b.pic_detail;
                pic_lostwin = b.pic_lostwin;
                pic_healthwin = b.pic_healthwin;
            }
            #endregion

            /// <summary>
            /// Собрать все награды в единную таблицу.
            /// </summary>
            public Dictionary<Game.Windows.UnityGui.Currency.PropType, int> GetAllRewards()
            {
                // The local dictionary shadows the rewards field, so the field is reached through
                // this.rewards.
                var rewards = new Dictionary<Game.Windows.UnityGui.Currency.PropType, int>();
                // Only positive counts are added, and each kind maps to its own PropType, so Add
                // never meets a duplicate key. The mapping is coin_icon to coin, dust_icon to
                // dust, heart_infinite_icon to health, Bonus_sladge to sladge, and Bonus_001 to
                // 003 to bonus1 to bonus3. Example: coin_icon 100, dust_icon 0 and Bonus_002 3
                // give {coin: 100, bonus2: 3}, while all counts at zero give an empty dictionary.
                if (this.rewards.coin_icon > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.coin, this.rewards.coin_icon);
                }
                if (this.rewards.dust_icon > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.dust, this.rewards.dust_icon);
                }
                if (this.rewards.heart_infinite_icon > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.health, this.rewards.heart_infinite_icon);
                }
                if (this.rewards.Bonus_sladge > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.sladge, this.rewards.Bonus_sladge);
                }
                if (this.rewards.Bonus_001 > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.bonus1, this.rewards.Bonus_001);
                }
                if (this.rewards.Bonus_002 > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.bonus2, this.rewards.Bonus_002);
                }
                if (this.rewards.Bonus_003 > 0)
                {
                    rewards.Add(Game.Windows.UnityGui.Currency.PropType.bonus3, this.rewards.Bonus_003);
                }
                return rewards;
            }
        }
        #endregion
    }
}
