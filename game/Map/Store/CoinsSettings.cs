/*
 * Keeps the process-wide list of store offers and handles the outcome of an in-app purchase. The
 * first read of Instance creates the single object and loads it. Loading tries the server config
 * first, then a JSON file in the root configs directory, then the IAP config from resources.
 * LoadString turns the {"data": [...]} JSON into Coins.Item objects sorted by index, and GetString
 * produces the same shape. The lookup methods search that list by store, iOS or Android ID, and
 * the purchase handlers grant rewards on success and report both outcomes to analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using MatchGame;
using Quests;
using Server;
using Map.Store;
using Adapters;
using Game;
using System.Linq;

namespace Map.Store
{
    public class CoinsSettings
    {
        private const string FileName = "default-coinssettings";
        /// <summary>
        /// The single instance, created and loaded on the first read of Instance.
        /// </summary>
        static CoinsSettings S = null;
        public List<Coins.Item> list = new List<Coins.Item>();
        private CoinsSettings() { }
        public static CoinsSettings Instance
        {
            get
            {
                if (S == null)
                {
                    S = new CoinsSettings();
                    S.Load();
                }
                return S;
            }
        }
        public string name
        {
            get { return FileName; }
        }
        public void Save()
        {
            string s = GetString();
            // Writes to a fixed path relative to the working directory, unlike Load, which reads
            // from the root configs directory.
            File.WriteAllText("Assets/Resources/default-coinssettings.json", s);
        }
        public string GetString()
        {
            ArrayList arrl = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                arrl.Add(list[i].ToHashtable());
            }
            Hashtable result = new Hashtable(1)
            {
                ["data"] = arrl
            };
            string s = JSON.JsonEncode(result);
            return s;
        }

        /// <summary>
        /// Загрузить файл с настройками.
        /// </summary>
        public void Load()
        {
            // Загрузка конфигурации.
            string csv = string.Empty;
            csv = ServerIO.Instance.ServerGameConfigController.GetConfig(FileName);
            // An empty or missing server config falls through to the local JSON file named after
            // FileName.
            if (string.IsNullOrEmpty(csv))
            {
                string settingsPath = ABTestingData.GetPathToRootConfigsDirectory();
                settingsPath = Path.Combine(settingsPath, string.Format("{0}.json", FileName));
                if (File.Exists(settingsPath))
                {
                    string json = File.ReadAllText(settingsPath);
                    csv = json;
                }
            }
            // Resources are the last source; whatever results goes to LoadString, even if it is
            // empty.
            if (string.IsNullOrEmpty(csv))
            {
                csv = ResourceLoadHelper.GetInstance().GetIAPConfig();
            }

            LoadString(csv);
        }
        public void LoadString(string csv)
        {
            // The list is cleared before decoding, so an undecodable string leaves it empty rather
            // than keeping the old offers.
            list.Clear();

            var csvTable = JSON.JsonDecode(csv);
            if (csvTable == null)
            {
                return;
            }
            // A missing "data" key yields an empty list. Each entry must be a Hashtable that
            // Coins.Item.SetHashtable accepts, or the cast or the parse throws.
            var data = csvTable.Get<ArrayList>("data", new ArrayList());
            for (int i = 0; i < data.Count; i++)
            {
                Coins.Item c = new Coins.Item();
                c.SetHashtable((Hashtable)data[i]);
                list.Add(c);
            }
            // Sorted ascending by index, e.g. indexes 3, 1, 2 become 1, 2, 3; List.Sort is not
            // stable, so the order of items with equal indexes is not fixed.
            list.Sort((x, y) => x.index.CompareTo(y.index));
        }

        /// <summary>
        /// Linear search that returns the first item whose id matches, or null for an empty list or
        /// no match; the two lookups below work the same way on iOSID and androidID.
        /// </summary>
        public Coins.Item GetModelById(string id)
        {
            if (list == null || list.Count <= 0)
            {
                return null;
            }
            foreach (var item in list)
            {
                if (item.id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public Coins.Item GetModelByiOSId(string id)
        {
            if (list == null || list.Count <= 0)
            {
                return null;
            }
            foreach (var item in list)
            {
                if (item.iOSID == id)
                {
                    return item;
                }
            }
            return null;
        }

        public Coins.Item GetModelByAndroidId(string id)
        {
            if (list == null || list.Count <= 0)
            {
                return null;
            }
            foreach (var item in list)
            {
                if (item.androidID == id)
                {
                    return item;
                }
            }
            return null;
        }
        public void OnPurchaceDone(Coins.Item Model)
        {
            Hashtable ht = new Hashtable();
            ht.Add("AppPurchaseSKU", Model.id);
            ht.Add("AppPurchasePrice", Model.okPrice);
            // Analytics carry the current quest ID, or "endgame" when no quest is current.
            PuzzleQuest quest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            string questId = string.Empty;
            if (quest != null)
            {
                questId = quest.ID;
            }
            else
            {
                questId = "endgame";
            }
            ht.Add("Quest", questId);

            // The premium balance logged below is read after this call, so it reflects the state
            // once the rewards have been applied.
            RenvevoAdapter.instance.RewardApply(Model.rewards);

            ht.Add("Status", "Success");
            ht.Add("premiumCoin", State.current.PremiumCurrency.Val);
            // Purchases made during a match go to match-3 analytics with the level ID; all others
            // go to city analytics.
            if (GameController.IsActiceMatchGame())
            {
                AnalyticsAdapter.SendBuyPremiumCoinInMatch3(GameControllerBase.Instance.m_levelID, ht);
            }
            else
            {
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyPremiumCoin, ht);
            }

            RenvevoManagerHint.HideConnectionWaiting();
            ABTestingData.Instance.AddBuyPremiumCoin();
        }

        /// <summary>
        /// Works like OnPurchaceDone but grants no rewards and logs no price or balance. It adds
        /// the failure reason as text and still hides the waiting hint.
        /// </summary>
        public void OnPurchaceFailed(Coins.Item Model, PurchaseFailureReason failureReason)
        {
            Hashtable ht = new Hashtable();
            ht.Add("AppPurchaseSKU", Model.id);
            PuzzleQuest quest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            string questId = string.Empty;
            if (quest != null)
            {
                questId = quest.ID;
            }
            else
            {
                questId = "endgame";
            }
            ht.Add("Quest", questId);
            ht.Add("Status", "Fail");
            ht.Add("Reason", failureReason.ToString());
            if (GameController.IsActiceMatchGame())
            {
                AnalyticsAdapter.SendBuyPremiumCoinInMatch3(GameControllerBase.Instance.m_levelID, ht);
            }
            else
            {
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyPremiumCoin, ht);
            }
            RenvevoManagerHint.HideConnectionWaiting();
        }
    }
}
