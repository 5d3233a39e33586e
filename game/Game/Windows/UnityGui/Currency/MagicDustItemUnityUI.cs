/*
 * Drives one purchasable entry in the game-currency shop, where premium currency is spent to
 * receive game currency. The shop list assigns the MagicDustItem model, and that fills the title,
 * icon, amount and cost. Start removes entries that were never given a model and wires the buy
 * button. BuyGameCurrency tries to buy with the premium cost. On success it credits game currency.
 * On the first failure it registers a retry with the purchase manager and opens the
 * not-enough-coins window. Every attempt is reported to analytics under BuyDust.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Map.Store;
using System.Collections;
using JetBrains.Annotations;

namespace Game.Windows.UnityGui.Currency
{
    ///<summary>Компонент отвечает за отображение и работу элемента для покупки магической пыли на
    ///окне магазина игровой валюты.</summary>
    public class MagicDustItemUnityUI : MonoBehaviour {
        ///<summary>Заголовок магчиеской пыли.</summary>
        [Tooltip("Заголовок магчиеской пыли.")]
        [UsedImplicitly]
        public Text Title;

        ///<summary>Иконка на элементе с покупокой магической пыли.</summary>
        [Tooltip("Иконка на элементе с покупокой магической пыли.")]
        [UsedImplicitly]
        public Image Icon;

        ///<summary>Количество покупаемой магической пыли.</summary>
        [Tooltip("Количество покупаемой магической пыли.")]
        [UsedImplicitly]
        public Text Amount;

        ///<summary>Стоимость магической пыли.</summary>
        [Tooltip("Стоимость магической пыли.")]
        [UsedImplicitly]
        public Text Cost;

        ///<summary>Кнопка покупки.</summary>
        [Tooltip("Кнопка покупки.")]
        [UsedImplicitly]
        public UnityUISimpleButton BuyButton;

        //Модель покупаемой магической пыли.
        private Map.Store.GameCurrency.Item _magicDustItem;
        /// <summary>
        /// Set in Start from the "CurrencyShopWindow" dialog. It is hidden before each purchase
        /// attempt and shown again when a retry fails.
        /// </summary>
        private WindowAnimationController m_parentFsm = null;
        
        ///<value>Свойство отвечает за инициализацию кмпонента для элемента в списке возможной 
        ///покупки магической пыли и за установку модели элемента покупки магической пыли.</value>
        public Map.Store.GameCurrency.Item MagicDustItem {
            get {
                return _magicDustItem;
            }
            // The value is dereferenced right away, so a model must be assigned. The icon sprite
            // is loaded from the Resources folder path built from the model's spriteName.
            set {
                _magicDustItem = value;
                UpdateTitleLanguage();
                Icon.sprite = UnityEngine.Resources.Load<Sprite>("WindowsUnityGUI/Sprites/ContentItems/MagicDust/" + value.spriteName);            
                Amount.text = value.amount.ToString();
                Cost.text = value.cost.ToString();
            }
        }

        private void Start()
        {
            // The model has to be assigned before Start runs, which is normally right after the
            // entry is created. Otherwise the entry destroys its own GameObject.
            if (_magicDustItem == null) {
                Debug.LogWarning("Невозможно создать элемент на окне магазина " +
                    "игровой валюты т.к. данный элемент не инициализирован.");
                Destroy(gameObject);
                return;
            }

            m_parentFsm = DialogsManager.GetWindowFSMUnityUI("CurrencyShopWindow");

            BuyButton.NotFsmAction = () =>
            {
                BuyGameCurrency(false);
            };
        }

        /// <summary>
        /// isRepeating is false for a click on the buy button. It is true when the purchase manager
        /// reruns the purchase after the player has gone to get more premium currency.
        /// </summary>
        private void BuyGameCurrency(bool isRepeating)
        {
            Hashtable template = new Hashtable();
            var currentQuest = Quests.GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
            string id = string.Empty;
            // The analytics quest field falls back to "endgame" when no quest is current.
            if(currentQuest != null)
            {
                id = currentQuest.ID;
            }
            else
            {
                id = "endgame";
            }
            template.Add("Quest", id);
            template.Add("Name", _magicDustItem.spriteName);

            // The shop is hidden before the attempt. A success leaves it hidden, a failed first
            // attempt leaves it hidden behind the not-enough-coins window, and a failed retry
            // shows it again.
            m_parentFsm.Hide();

            var purchaseManager = Social.PurchaseManager.Instance;
            int res;
            bool requiredSumm = purchaseManager.TryBuy(Game.Currency.CurrencyType.Premium,
                _magicDustItem.cost, out res);
            if (requiredSumm)
            {
                State.player.GameCurrency += _magicDustItem.amount;

                // A successful retry unblocks the HUD. The shop's own OnDisable leaves the HUD
                // blocked while a buying cycle is set.
                if (isRepeating)
                    Map.Map.Instance.m_HUD.ForceBlockHud = false;

                // These are balances from before the purchase, rebuilt from the current values.
                // Premium is current plus cost, and game currency is current minus the amount just
                // added. For example, with premium 30 after buying at cost 20, premiumCoin is 50.
                template.Add("premiumCoin", State.current.PremiumCurrency.Val + _magicDustItem.cost);
                template.Add("gameCoin", State.current.GameCurrency.Val - _magicDustItem.amount);
                 
                template.Add("after premiumCoin", State.current.PremiumCurrency.Val);
                template.Add("gameCoin received", _magicDustItem.amount);
                template.Add("after gameCoin", State.current.GameCurrency.Val);
                template.Add("Status", "Success");
            }
            else
            {
                // Only the first failure sets up the buying cycle, with a callback that reruns
                // this method as a retry, and opens the not-enough-coins window with the result
                // code from TryBuy. A failed retry only reopens the shop, so no second cycle is
                // registered.
                if (!isRepeating)
                {
                    purchaseManager.SetBuyingCycleForPremiumCurrency(m_parentFsm, (() => BuyGameCurrency(true)));

                    Map.Store.NoCoins.ShowWindow(res);                    
                }
                else
                    m_parentFsm.Show(0.43f);

                template.Add("after premiumCoin", State.current.PremiumCurrency.Val);
                template.Add("after gameCoin", State.current.GameCurrency.Val);
                template.Add("Status", "Fail");
            }

            Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyDust, template);
        }

        /// <summary>
        /// Called by the shop window when the localization language has changed since it was last
        /// shown.
        /// </summary>
        public void UpdateTitleLanguage()
        {
            Title.text = _magicDustItem.title.Localize();
        }
    }
}
