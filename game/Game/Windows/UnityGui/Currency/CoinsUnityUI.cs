/*
 * Store window that builds one CoinItemUnityUI for each entry in CoinsSettings and sends analytics
 * on entering and closing. Awake builds the items and hooks the close button. OnEnable then hides
 * limited offers that are used up, records the current quest ID for both analytics events and
 * sends the "enter" event. The Items getter builds the list lazily if it is read before Awake.
 */
using System;
using System.Collections;
using UnityEngine;
using Quests;

namespace Game.Windows.UnityGui.Currency
{
    public class CoinsUnityUI : WindowUnityUI
    {
        [SerializeField]
        private UnityEngine.UI.Image m_Fade;

        [SerializeField]
        private UnityUISimpleButton m_closeButton;

        public Game.Windows.UnityGui.Currency.CoinItemUnityUI[] Items
        {
            get
            {
                if (m_items == null)
                {
                    PrepareItems();
                }

                return m_items;
            }
        }

        public UnityUISimpleButton CloseButton
        {
            get
            {
                return m_closeButton;
            }
        }

        void Awake()
        {
			// Items are built here so that OnEnable, which runs after Awake, can iterate m_items
			// without a null check.
			if (m_items == null)
            {
                PrepareItems();
            }
            // The handler reads m_QuestId when the button is clicked, so it reports the ID stored
            // by the most recent OnEnable.
            m_closeButton.NotFsmAction += () =>
            {
                Hashtable eleAttr = new Hashtable();
                eleAttr.Add(m_QuestId, "close");
                Hashtable button = new Hashtable();
                button.Add("Store",eleAttr);
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, button);
            };
        }

        /// <summary>
        /// Creates the objects with CreateItem and assigns each Model straight away, before the
        /// item's Start would destroy it for lacking one.
        /// </summary>
        private void PrepareItems()
        {
            int itemsCount = Map.Store.CoinsSettings.Instance.list.Count;

            m_items = new Game.Windows.UnityGui.Currency.CoinItemUnityUI[itemsCount];

            for (int i = 0; i < itemsCount; i++)
            {
                GameObject itemObject = CreateItem();

                Game.Windows.UnityGui.Currency.CoinItemUnityUI itemUGUI
                    = itemObject.GetComponent<Game.Windows.UnityGui.Currency.CoinItemUnityUI>();

                itemUGUI.Model = Map.Store.CoinsSettings.Instance.list[i];

                m_items[i] = itemUGUI;
            }
        }
        string m_QuestId = string.Empty;
        private void OnEnable()
        {
            m_Fade.gameObject.SetActive(true);
            foreach(var tItem in m_items)
            {
                // Unlimited items (limitation 0) and items with no purchase record stay as they
                // are.
                if(tItem.Model.limitation == 0)
                    continue;

                if(!RenvevoAdapter.instance.IAPUserDataResult.ContainsKey(tItem.Model.id))
                    continue;

                var tUserData = RenvevoAdapter.instance.IAPUserDataResult[tItem.Model.id];
                if(tItem.Model.limitation == -1 && tUserData.amount >= 1)
                {
                    tItem.gameObject.SetActive(false);
                    continue;
                }

                // Offers with a positive limit are hidden while fewer than restore days have
                // passed since the last payment. With restore 1 and a same-day payment, 0 < 1
                // hides the item.
                if(tItem.Model.limitation >= 1)
                {
                    var timeSpan = RenvevoAdapter.CalcDeltaDays(Convert.ToDateTime(tUserData.lastPayTime),ResourceLoadHelper.GetStandardTime());
                    Debug.LogError("====>>LastPayTime :" + timeSpan.Days + " | " +  tUserData.lastPayTime + " | " + ResourceLoadHelper.GetStandardTime());
                    if(timeSpan.Days < tItem.Model.restore)
                    {
                        tItem.gameObject.SetActive(false);
                    }
                }
            }
            var tQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            if(tQuest != null)
                m_QuestId = tQuest.ID;
            else
                m_QuestId = "endgame";
            Hashtable eleAttr = new Hashtable();
            eleAttr.Add(m_QuestId, "enter");
            Hashtable button = new Hashtable();
            button.Add("Store",eleAttr);
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, button);

            if (ResourceLoadHelper.GetInstance().isIAPUpdated)
            {
                ResourceLoadHelper.GetInstance().isIAPUpdated = false;
            }
        }
        
        private void OnDisable()
        {
            m_Fade.gameObject.SetActive(false);
        }

        private void AdsClose()
        {
        }
        /// <summary>
        /// Builds a 20-coin reward, signals a successful reward ad and shows the reward in
        /// CommonRewardWindow.
        /// </summary>
        private void AdsGiven()
        {
            Map.Store.Coins.Item.Reward xReward = new global::Map.Store.Coins.Item.Reward();
            xReward.coin_icon = 20;

            Game.Windows.UnityGui.CommonRewardWindow commonRewardWindow =
                DialogsManager.GetWindowReference<Game.Windows.UnityGui.CommonRewardWindow>("CommonRewardWindow");
            #region ADS
            RenvevoAdapter.instance.PlayRewardAdExitShopSuccess();
            #endregion
            commonRewardWindow.SetReward(xReward, "获得奖励", () =>
            {
            });
        }

        private Game.Windows.UnityGui.Currency.CoinItemUnityUI[] m_items = null;

        private string m_LanguageCode;
    }
}
