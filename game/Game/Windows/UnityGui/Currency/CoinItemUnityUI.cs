/*
 * Renders one store offer from a store coin item and runs its purchase. Assigning Model triggers
 * Initialize, which either sets up a social "like" offer or fills in the prices and picks one of
 * three nested reward layouts from the item's type. A click on the accept button goes to
 * OnBuyClick. For a like offer it grants currency directly. Otherwise it starts a payment through
 * the adapter, whose success or failure callback logs analytics and hides the waiting hint.
 * Success also applies the rewards, closes the owning window and raises onPurchaseComplete.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using I2.Loc;
using Quests;

using Map.Store;

namespace Game.Windows.UnityGui.Currency
{
    /// <summary>
    /// Must get Model assigned before Start runs, or Start destroys the object. The parent window
    /// assigns it right after creating the item.
    /// </summary>
    public class CoinItemUnityUI : MonoBehaviour
    {
        /// <summary>
        /// One icon-and-label slot for a single reward. iconPos is only read by LayoutPropPack,
        /// which fills it before positioning the slot.
        /// </summary>
        [System.Serializable]
        public class PropUILayout
        {
            public GameObject root;
            public Image icon;
            public Text text;
            public int            iconSize;
            public Vector2        iconPos;
            public int            textSize;
            public Vector2        textPos;
        }

        /// <summary>
        /// Layout for a coins-only offer (item type 0): just the coin count.
        /// </summary>
        [System.Serializable]
        public class LayoutCoin
        {
            public GameObject root;
            public Text amount;

            public void SetVisibility(bool _value)
            {
                root.SetActive(_value);
            }

            /// <summary>
            /// Shows rewards.coin_icon, the same value Initialize writes into the outer Amount
            /// label.
            /// </summary>
            public void Refresh(global::Map.Store.Coins.Item _data)
            {
                amount.text = _data.rewards.coin_icon.ToString();
            }
        }

        /// <summary>
        /// Layout for coins plus items (item type 1): the coin count and at most two non-coin
        /// rewards.
        /// </summary>
        [System.Serializable]
        public class LayoutCoinPack
        {
            public GameObject root;
            public Text amount;
            public PropUILayout prop1;
            public PropUILayout prop2;

            public void SetVisibility(bool _value)
            {
                root.SetActive(_value);
            }

            /// <summary>
            /// Both slots are hidden first, so a reused layout never shows a reward left over from
            /// an earlier item.
            /// </summary>
            public void Refresh(global::Map.Store.Coins.Item _data)
            {
                amount.text = _data.rewards.coin_icon.ToString();
                Dictionary<PropType,int> props = _data.GetAllRewards();
                prop1.root.SetActive(false);
                prop2.root.SetActive(false);
                if (props.Count <= 0)
                {
                    return;
                }

                // index counts only non-coin entries, in the dictionary's enumeration order. The
                // first goes to prop1 and the second to prop2; a third or later one is counted but
                // not shown.
                int index = 0;
                foreach (KeyValuePair<PropType, int> kv in props)
                {
                    if(kv.Key == PropType.coin)
                        continue;

                    if (index == 0)
                    {
                        RefreshPropUI(prop1,kv.Key, kv.Value);
                    }else if (index == 1)
                    {
                        RefreshPropUI(prop2,kv.Key, kv.Value);
                    }

                    index++;
                }
            }
            
            /// <summary>
            /// Shows the slot and loads the icon for the reward type. It scales the icon to a
            /// 56-pixel width with the sprite's aspect ratio kept; a 112x168 sprite becomes 56x84.
            /// </summary>
            private void RefreshPropUI(PropUILayout _layout, PropType _type,int _amount)
            {
                _layout.root.SetActive(true);
                Sprite tSpt = ResourceLoadHelper.GetInstance().GetPropIcon(_type);
                _layout.icon.overrideSprite = tSpt;
                _layout.icon.rectTransform.sizeDelta = new Vector2(56, 56f / tSpt.textureRect.width * tSpt.textureRect.height);
                // Health amounts are treated as seconds and shown as whole minutes by integer
                // division: 3600 gives "∞60min", and 90 gives "∞1min".
                if (_type == PropType.health)
                {
                    _layout.text.text = $"∞{_amount/60}min";
                }
                else
                {
                    _layout.text.text = $"x{_amount}";
                }
            }
        }

        /// <summary>
        /// Layout for items only (item type 2). Coin and dust get fixed slots, and up to four other
        /// rewards are arranged by a position preset chosen from their count.
        /// </summary>
        [System.Serializable]
        public class LayoutPropPack
        {
            public GameObject root;
            public PropUILayout propCoin;
            public PropUILayout propDust;
            public PropUILayout prop0;
            public PropUILayout prop1;
            public PropUILayout prop2;
            public PropUILayout prop3;

            public void SetVisibility(bool _value)
            {
                root.SetActive(_value);
            }

            public void Refresh(global::Map.Store.Coins.Item _data)
            {
                Dictionary<PropType,int> props = _data.GetAllRewards();
                propCoin.root.SetActive(false);
                propDust.root.SetActive(false);
                // Coin and dust are removed from props after being shown, so the count and loop
                // below see only the other rewards.
                if (props.ContainsKey(PropType.coin))
                {
                    propCoin.root.SetActive(true);
                    propCoin.text.text = props[PropType.coin].ToString();
                    props.Remove(PropType.coin);
                }
                if (props.ContainsKey(PropType.dust))
                {
                    propDust.root.SetActive(true);
                    propDust.text.text = props[PropType.dust].ToString();
                    props.Remove(PropType.dust);
                }

                prop0.root.SetActive(false);
                prop1.root.SetActive(false);
                prop2.root.SetActive(false);
                prop3.root.SetActive(false);
                // Picks slot positions from how many rewards remain: one is centred high, two are
                // stacked, three form two on top and one below, four form a 2x2 grid. With zero,
                // nothing is shown.
                Vector2[] iconPosArr = new Vector2[4];
                if (props.Count == 1)
                {
                    iconPosArr[0] = new Vector2(0, 47);
                }else if (props.Count == 2)
                {
                    iconPosArr[0] = new Vector2(5, 60);
                    iconPosArr[1] = new Vector2(5, -42);
                }else if (props.Count == 3)
                {
                    iconPosArr[0] = new Vector2(-40,47);
                    iconPosArr[1] = new Vector2(52,47);
                    iconPosArr[2] = new Vector2(0, -42);
                }else if (props.Count == 4)
                {
                    iconPosArr[0] = new Vector2(-40,47);
                    iconPosArr[1] = new Vector2(52,47);
                    iconPosArr[2] = new Vector2(-40, -42);
                    iconPosArr[3] = new Vector2(52,-42);
                }
                // Slots are filled in dictionary order. Once index reaches 4 no slot matches,
                // index stops advancing, and every further reward is skipped.
                int index = 0;
                foreach (KeyValuePair<PropType, int> kv in props)
                {
                    PropUILayout _layout = null;
                    if (index == 0)
                    {
                        _layout = prop0;
                    }else if (index == 1)
                    {
                        _layout = prop1;
                    }else if (index == 2)
                    {
                        _layout = prop2;
                    }else if (index == 3)
                    {
                        _layout = prop3;
                    }

                    if (_layout == null)
                    {
                        continue;
                    }

                    // The chosen position is stored on the slot so RefreshPropUI can apply it to
                    // the slot root.
                    _layout.iconPos = iconPosArr[index];
                    RefreshPropUI(_layout,kv.Key, kv.Value);
                    index++;
                }
            }
            
            /// <summary>
            /// Same as the coin-pack version, but it also moves the slot to its preset position and
            /// scales the icon to a 60-pixel width.
            /// </summary>
            private void RefreshPropUI(PropUILayout _layout, PropType _type,int _amount)
            {
                _layout.root.SetActive(true);
                Sprite tSpt = ResourceLoadHelper.GetInstance().GetPropIcon(_type);
                _layout.icon.overrideSprite = tSpt;
                _layout.root.transform.localPosition = new Vector3(_layout.iconPos.x, _layout.iconPos.y, 0);
                _layout.icon.rectTransform.sizeDelta = new Vector2(60, 60f / tSpt.textureRect.width * tSpt.textureRect.height);
                if (_type == PropType.health)
                {
                    _layout.text.text = $"∞{_amount/60}min";
                }
                else
                {
                    _layout.text.text = $"x{_amount}";
                }
            }
        }

        [Tooltip("Заголовок, содержащий описание.")]
        public Text Title;
        
        [Tooltip("Количество монет.")]
        public Text Amount;
        
        [Tooltip("Иконка.")]
        public Image Icon;
        
        [Tooltip("Стоимость, которая отображается на кнопке покупки.")]
        public Text Cost;

        [Tooltip("Иконка 'лайка' социальной сети, которая отображается на кнопке покупки.")]
        public Image LikeIcon;

        [Tooltip("Кнопка, которая подтверждает выполнение операции покупки.")]
        public UnityUISimpleButton AcceptButton;

        /// <summary>
        /// Exactly one of these three is shown, chosen in SetRewardLayout by Model.type. A type
        /// other than 0, 1 or 2 leaves all three hidden.
        /// </summary>
        public LayoutCoin layoutCoin;
        public LayoutCoinPack layoutCoinPack;
        public LayoutPropPack layoutPropPack;
        /// <summary>
        /// Shown only when regularPrice is above zero, alongside the okPrice in Cost.
        /// </summary>
        public Text regularCost;
        /// <summary>
        /// Limit label; it is hidden when limitation is 0.
        /// </summary>
        public Text decorateTips;
        /// <summary>
        /// Accept-button backgrounds chosen by limitation: green for none, red for -1, blue for any
        /// other value.
        /// </summary>
        public Sprite btnSpriteGreen;
        public Sprite btnSpriteBlue;
        public Sprite btnSpriteRed;

        /// <summary>
        /// Raised after a successful paid purchase, once the caller window has been hidden.
        /// </summary>
        [HideInInspector]
        public System.Action onPurchaseComplete = null;

        global::Map.Store.Coins.Item _item;
        /// <summary>
        /// The setter rebuilds the whole item, so reassigning it refreshes all labels, layouts and
        /// the button action.
        /// </summary>
        public Map.Store.Coins.Item Model 
        { 
            get 
            { 
                return _item;
            }
            set
            {
                _item = value;
                Initialize();
            }
        }
        
        /// <summary>
        /// Runs after the creator has had a chance to assign Model. An item still without one is
        /// logged and destroyed, so later handlers can assume Model is set.
        /// </summary>
        private void Start()
        {
            if (_item == null)
            {
                Debug.LogException(new System.NullReferenceException($"У игрового объекта - {name}, отсутствует необходимое для инициализации поле - Item. Игровой объект подлежит уничтожению."));
                Destroy(gameObject);
                return;
            }
        }

        /// <summary>
        /// Sets the text, images and button handler from Model. It is called only from the Model
        /// setter.
        /// </summary>
        protected void Initialize()
        {
            // Like offers show the social like icon and a platform-specific title and icon. A
            // platform other than Facebook or OkSocial leaves the title and icon as they were.
            if(Model.isFacebookLike)
            {
                LikeIcon.gameObject.SetActive(true);
                switch(Singleton<Main>.Instance.m_SocialPlatform)
                {
                    case SocialType.Facebook:
                        Title.text = LocalizationManager.GetTermTranslation("crystal_pack_fb");
                        Icon.sprite = UnityEngine.Resources.Load<Sprite>("WindowsUnityGUI/Sprites/ContentItems/Store/store_coins_fb");
                        LikeIcon.sprite = UnityEngine.Resources.Load<Sprite>("WindowsUnityGUI/Sprites/ContentItems/Store/store_like_fb");
                        break;
                    case SocialType.OkSocial:
                        Title.text = LocalizationManager.GetTermTranslation("crystal_pack_ok");
                        Icon.sprite = UnityEngine.Resources.Load<Sprite>("WindowsUnityGUI/Sprites/ContentItems/Store/store_coins_ok");
                        LikeIcon.sprite = UnityEngine.Resources.Load<Sprite>("WindowsUnityGUI/Sprites/ContentItems/Store/store_like_ok");
                        break;
                }
            }
            else
            {
                UpdateTitleLanguage();
                Cost.gameObject.SetActive(true);
                // A regular price of 0 or less hides the second price label.
                regularCost.gameObject.SetActive(Model.regularPrice > 0);
                if (Model.regularPrice > 0)
                {
                    regularCost.text = $"¥{Model.regularPrice}";
                }
                Cost.text = $"¥{Model.okPrice}";
                SetRewardLayout();
            }

            Amount.text = Model.rewards.coin_icon.ToString();

            // Assignment rather than += replaces any earlier handler, so re-initialising does not
            // register OnBuyClick twice.
            AcceptButton.NotFsmAction = OnBuyClick;
        }
        
        /// <summary>
        /// Refreshes the price labels each time the item is shown again. The null check covers the
        /// call Unity makes while the object is first instantiated, before a Model can be assigned.
        /// </summary>
        private void OnEnable()
        {
            if(Model != null && Model.isFacebookLike == false)
            {
                regularCost.gameObject.SetActive(Model.regularPrice > 0);
                if (Model.regularPrice > 0)
                {
                    regularCost.text = $"¥{Model.regularPrice}";
                }
                Cost.text = $"¥{Model.okPrice}";
            }
        }

        private void OnBuyClick()
        {
            // Like offers skip the store entirely: they grant countS premium currency, save the
            // "facebook-liked" pref and remove this item.
            if(Model.isFacebookLike)
            {
                Debug.Log(Model.facebookPageId);
                switch (Singleton<Main>.Instance.m_SocialPlatform)
                {
                    case SocialType.Facebook:
                        Debug.LogError("Facebook.Unity.FB.OpenGroupPage() not implemented");
                        break;
                    case SocialType.OkSocial:
                        break;
                }
                State.current.PremiumCurrency += Model.countS;
                Prefs.Set("facebook-liked", true);
                Destroy(gameObject);
                return;
            }

            #region purchase online

            // Payment is attempted only once the adapter reports it is initialized; otherwise a
            // connection-problem box is shown and nothing is charged.
            bool hasInitialized = RenvevoAdapter.instance.IsInitialized;
            
            UnityEngine.Debug.Log("====>>OnBuyClick:" + hasInitialized);
            
            if (hasInitialized == true)
            {
                RenvevoAdapter.instance.Pay(Model,OnPurchaceDone,OnPurchaceFailed);
            }
            else
            {
                MessageBox.Show(MessageBox.Error.ConnectionProblem, () => { });
            }

            #endregion
        }

        /// <summary>
        /// Success callback passed to Pay. It logs analytics, applies rewards and closes the
        /// window.
        /// </summary>
        private void OnPurchaceDone()
        {
            //OK
            Hashtable analyticsData = new Hashtable();
            analyticsData.Add("AppPurchaseSKU",Model.id);
            analyticsData.Add("AppPurchasePrice",Model.okPrice);
            // The quest field uses the current quest's ID, or "endgame" when no quest is active;
            // OnPurchaceFailed does the same.
            var tQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            string tID = string.Empty;
            if(tQuest != null)
                tID = tQuest.ID;
            else
                tID = "endgame";
            analyticsData.Add("Quest",tID);

            // Rewards are applied before premiumCoin is read below, so the logged balance is taken
            // after RewardApply has run.
            RenvevoAdapter.instance.RewardApply(this.Model.rewards);

            //完毕
            analyticsData.Add("Status","Success");
            analyticsData.Add("premiumCoin",State.current.PremiumCurrency.Val);
            // Purchases during an active match-3 game are logged with the level ID; all others go
            // to the city analytics category.
            if(MatchGame.GameController.IsActiceMatchGame() == true)
            {
                Adapters.AnalyticsAdapter.SendBuyPremiumCoinInMatch3(MatchGame.GameControllerBase.Instance.m_levelID,analyticsData);
            }
            else
            {
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyPremiumCoin,analyticsData);
            }
            
            RenvevoManagerHint.HideConnectionWaiting();

            Singleton<ABTestingData>.Instance.AddBuyPremiumCoin();

            // The window is hidden before onPurchaseComplete runs, so the callback sees it already
            // closed.
            this.CloseCallerWindow();

            if (onPurchaseComplete != null)
            {
                onPurchaseComplete();
            }
        }

        /// <summary>
        /// Failure callback passed to Pay. It logs the failure reason and clears the waiting hint,
        /// but leaves the window open and grants nothing.
        /// </summary>
        private void OnPurchaceFailed(PurchaseFailureReason failureReason)
        {
            Hashtable analyticsData = new Hashtable();
            analyticsData.Add("AppPurchaseSKU",Model.id);
            var tQuest = GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            string tID = string.Empty;
            if(tQuest != null)
                tID = tQuest.ID;
            else
                tID = "endgame";
            analyticsData.Add("Quest",tID);
            //失败
            analyticsData.Add("Status","Fail");
            analyticsData.Add("Reason",failureReason.ToString());
            if(MatchGame.GameController.IsActiceMatchGame() == true)
            {
                Adapters.AnalyticsAdapter.SendBuyPremiumCoinInMatch3(MatchGame.GameControllerBase.Instance.m_levelID,analyticsData);
            }
            else
            {
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyPremiumCoin,analyticsData);
            }
            RenvevoManagerHint.HideConnectionWaiting();
        }

        /// <summary>
        /// Finds the window through the accept button's WindowName. A missing button, an empty name
        /// or an unknown window each make this return silently.
        /// </summary>
        private void CloseCallerWindow()
        {
            if(this.AcceptButton == null)
                return;

            if(string.IsNullOrEmpty(this.AcceptButton.WindowName))
                return;

            var windowController = DialogsManager.GetWindowFSMUnityUI(this.AcceptButton.WindowName);
            if(windowController == null)
                return;

            windowController.Hide(false);
        }

        public void UpdateTitleLanguage()
        {
            Title.text = Model.name;
        }

        /// <summary>
        /// Sets the decorative icon from pic_mall, styles the button and limit label from
        /// limitation, and shows the reward layout that matches Model.type.
        /// </summary>
        private void SetRewardLayout()
        {
            // An empty or missing "name" entry hides the icon.
            string icon = Model.pic_mall.Get("name",string.Empty);
            if (string.IsNullOrEmpty(icon))
            {
                Icon.gameObject.SetActive(false);
            }
            else
            {
                Icon.gameObject.SetActive(true);
                Icon.overrideSprite = ResourceLoadHelper.GetInstance().GetIAPIcon(icon);
                // x and y are read via ToString and int.Parse, so a non-integer value throws a
                // FormatException here.
                Icon.rectTransform.localPosition = new Vector3(int.Parse(Model.pic_mall["x"].ToString()), int.Parse(Model.pic_mall["y"].ToString()), 0);
                Icon.SetNativeSize();
            }
            

            decorateTips.gameObject.SetActive(Model.limitation != 0);
            // limitation -1 means a single purchase; the store window hides the item once one
            // purchase is recorded. A positive value means the item is hidden for restore days
            // after the last payment.
            if (Model.limitation == -1)
            {
                decorateTips.text = "限购一次";
                this.AcceptButton.GetComponent<Image>().overrideSprite = btnSpriteRed;
            }else if(Model.limitation == 0)
            {
                this.AcceptButton.GetComponent<Image>().overrideSprite = btnSpriteGreen;
            }
            else
            {
                decorateTips.text = "每日限购一次";
                this.AcceptButton.GetComponent<Image>().overrideSprite = btnSpriteBlue;
            }
            
            // All three layouts are hidden first, so only the one matching the current type stays
            // visible.
            layoutCoin.SetVisibility(false);
            layoutCoinPack.SetVisibility(false);
            layoutPropPack.SetVisibility(false);
            if (Model.type == 0)//纯银币
            {
                layoutCoin.SetVisibility(true);
                layoutCoin.Refresh(Model);
            }
            else if (Model.type == 1)//银币 + 道具
            {
                layoutCoinPack.SetVisibility(true);
                layoutCoinPack.Refresh(Model);
            }
            else if (Model.type == 2)//纯道具
            {
                layoutPropPack.SetVisibility(true);
                layoutPropPack.Refresh(Model);
            }
        }
    }
}
