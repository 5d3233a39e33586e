/*
 * Runs the premium-currency buying cycle. SetBuyingCycleForPremiumCurrency finds the no-coins and
 * coins-shop windows, then subscribes a "back" handler to both close buttons and an "after buying"
 * handler to each shop item's purchase event. ResetTheCycleOfBuyingForPremiumCurrency removes
 * those same delegate instances and clears the flag. TryBuy separately deducts premium currency
 * from the player state when the balance covers the cost.
 */
using Map.Store;
using UnityEngine;
using Map;
using Game.Windows.UnityGui.Currency;

namespace Game.Social
{
    public class PurchaseManager : Singleton<PurchaseManager>
    {
        private WindowAnimationController m_noCoinsWindowFsm;
        private WindowAnimationController m_coinsShopWindowFsm;

        private NoCoins m_noCoinsWindow;
        private Windows.UnityGui.Currency.CoinsUnityUI m_coinsShopWindow;

        private System.Action m_backToCycleStartWindow;
        private System.Action m_buySomethingForPremiumCurrency;

        private GameState m_player;

        private bool m_IsBuyingCycleCurrentlySet;

        public bool IsBuyingCycleCurrentlySet
        {
            get { return m_IsBuyingCycleCurrentlySet; }
        }

        private void Awake()
        {
            InitializeManager();
        }

        public void SetBuyingCycleForPremiumCurrency(WindowAnimationController backToWindowFSM, System.Action afterBuyingAction)
        {
            // The HUD is blocked while the map is active. Only the back handler turns it back on,
            // and only when no start window was given and none of the three tutorials is active.
            if (Map.Map.Instance.gameObject.activeInHierarchy) Map.Map.Instance.m_HUD.ForceBlockHud = true;
            m_IsBuyingCycleCurrentlySet = true;
            InitializeWindowsForPremiumCurrencyBuyingCycle();
            // Closing either window resets the cycle first. It then either reopens the starting
            // window through Show(0.43f), or unblocks the HUD as described above.
            m_backToCycleStartWindow = () =>
            {
                ResetTheCycleOfBuyingForPremiumCurrency();
                if (backToWindowFSM != null)
                {
                    backToWindowFSM.Show(0.43f);
                }
                else if (!Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) &&
                    !Tutorial.IsTutorialActive(Tutorial.Type.Dust) &&
                    !Tutorial.IsTutorialActive(Tutorial.Type.Decoration))
                    Map.Map.Instance.m_HUD.ForceBlockHud = false;
            };

            // The handlers are stored in fields so Reset can remove them. Reset must run before
            // another Set call, because Set overwrites the fields and the earlier delegates could
            // no longer be removed.
            m_noCoinsWindow.CloseButton.NotFsmAction += m_backToCycleStartWindow;
            m_coinsShopWindow.CloseButton.NotFsmAction += m_backToCycleStartWindow;

            // A completed purchase clears the cycle before afterBuyingAction runs, so the callback
            // sees IsBuyingCycleCurrentlySet as false.
            m_buySomethingForPremiumCurrency = () =>
                {
                    ResetTheCycleOfBuyingForPremiumCurrency();
                    afterBuyingAction();
                };

            foreach (var item in m_coinsShopWindow.Items)
            {
                item.onPurchaseComplete += m_buySomethingForPremiumCurrency;
            }
        }

        /// <summary>
        /// Needs the windows found by an earlier Set call. When no cycle is set, the handler fields
        /// are null, and removing a null delegate in C# changes nothing.
        /// </summary>
        public void ResetTheCycleOfBuyingForPremiumCurrency()
        {
            m_noCoinsWindow.CloseButton.NotFsmAction -= m_backToCycleStartWindow;
            m_coinsShopWindow.CloseButton.NotFsmAction -= m_backToCycleStartWindow;

            foreach (var item in m_coinsShopWindow.Items)
            {
                item.onPurchaseComplete -= m_buySomethingForPremiumCurrency;
            }

            m_backToCycleStartWindow = null;
            m_buySomethingForPremiumCurrency = null;
            m_IsBuyingCycleCurrentlySet = false;
        }

        /// <summary>
        /// Example: a balance of 30 and a cost of 50 gives -20, so wantage is 20, the result is
        /// false, and the balance is untouched. A balance of 50 and a cost of 30 stores 20. Any
        /// currency type other than premium throws NotImplementedException.
        /// </summary>
        public bool TryBuy(Currency.CurrencyType currencyType, int cost, out int wantage)
        {
            if (currencyType == Currency.CurrencyType.Premium)
            {
                var newPlayerPremiumCurrencyAmount = State.player.PremiumCurrency.Val - cost;

                if (newPlayerPremiumCurrencyAmount >= 0)
                {
                    State.player.PremiumCurrency = newPlayerPremiumCurrencyAmount;
                    wantage = 0;
                    return true;
                }

                wantage = Mathf.Abs(newPlayerPremiumCurrencyAmount);
                return false;
            }

            throw new System.NotImplementedException("Невозможно совершить покупку т.к. данный тип валюты не найден.");
        }

        /// <summary>
        /// Caches State.player in m_player at Awake, but TryBuy reads State.player directly.
        /// </summary>
        private void InitializeManager()
        {
            m_player = State.player;
        }

        /// <summary>
        /// Each lookup runs only while its field is null, so the windows are found once and then
        /// reused. The component lookups depend on the FSM fields filled just above. The shop
        /// component is searched with includeInactive set to true, so it is found even while the
        /// window is hidden.
        /// </summary>
        private void InitializeWindowsForPremiumCurrencyBuyingCycle()
        {
            if (m_noCoinsWindowFsm == null)
            {
                m_noCoinsWindowFsm =
                    DialogsManager.GetWindowFSMUnityUI("NoCoinsWindow");
            }

            if (m_coinsShopWindowFsm == null)
            {
                m_coinsShopWindowFsm =
                    DialogsManager.GetWindowFSMUnityUI("RenvevoCoinsShopWindow");
            }

            if (m_noCoinsWindow == null)
            {
                m_noCoinsWindow = m_noCoinsWindowFsm.GetComponent<NoCoins>();
            }

            if (m_coinsShopWindow == null)
            {
                m_coinsShopWindow = m_coinsShopWindowFsm.GetComponentInChildren<CoinsUnityUI>(true);
            }
        }
    }
}
