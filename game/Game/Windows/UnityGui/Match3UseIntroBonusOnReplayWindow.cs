/*
 * Offers the most effective starting bonus before a match-3 replay. InitializeWindow picks that
 * bonus from the introductory bonuses controller and shows its icon and localized motivation text.
 * If the player still has that bonus, a use button turns it on. Otherwise a buy button sells a
 * single unit for premium currency, with a price set by bonus type. TryBuy carries out the
 * purchase and follows the same retry cycle with the purchase manager as the currency shop.
 */
using I2.Loc;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;
using System;
using Game.Social;

namespace Game.Windows.UnityGui
{
    public class Match3UseIntroBonusOnReplayWindow : MonoBehaviour
    {
        [SerializeField] private UnityUISimpleButton m_UseBonusButton;
        [SerializeField] private UnityUISimpleButton m_BuyBonusButton;
        [SerializeField] private Text m_BuyBonusCostText;
        [SerializeField] private UnityUISimpleButton m_closeBtn;

        [SerializeField] private Image m_BonusIcon;
        [SerializeField] private Text m_BonusMotivation;
        /// <summary>
        /// Indexed by the integer value of the starting bonus type, so both arrays need an entry
        /// for every type, in enum order.
        /// </summary>
        [SerializeField] private Sprite[] m_PossibleBonusIcons;
        [SerializeField] private string[] m_PossibleBonusMotivations;

        private WindowAnimationController m_WindowAC;
        private PurchaseManager m_PurchaseManager;
        private IntroductoryBonusesController.Match3StartingBonusType m_SuitableStartingBonus =  IntroductoryBonusesController.Match3StartingBonusType.Star;

        /// <summary>
        /// Must be called before the buttons are used, since it caches the animation controller and
        /// purchase manager that TryBuy relies on. onWindowClose also serves as the close button's
        /// action and may be null.
        /// </summary>
        public void InitializeWindow(Action onWindowClose = null)
        {
            m_WindowAC = gameObject.GetComponent<WindowAnimationController>();
            m_PurchaseManager = PurchaseManager.Instance;

            m_SuitableStartingBonus = GameController.IntroductoryBonusesController.MostEffectiveBonus;
            m_BonusIcon.sprite = m_PossibleBonusIcons[(int)m_SuitableStartingBonus];
            m_BonusMotivation.text = m_PossibleBonusMotivations[(int)m_SuitableStartingBonus].Localize();
            m_closeBtn.NotFsmAction = onWindowClose;

            if (GameController.IntroductoryBonusesController.IsBonusLeft(m_SuitableStartingBonus))
            {
                m_UseBonusButton.gameObject.SetActive(true);
                m_UseBonusButton.NotFsmAction = () =>
                {
                    GameController.IntroductoryBonusesController.SetUsingMostEffectiveBonus(true);
                    if (onWindowClose != null)
                        onWindowClose();
                };
                m_BuyBonusButton.gameObject.SetActive(false);
            }
            else
            {
                // The offer is one unit, paid in premium currency. The price is 50 for Lightnings,
                // 70 for Star and 90 for ExplosionAndStar. Other types get no price from this
                // switch.
                var bonusItemToPurchase = new Match3PurchaseableBonusItem();
                bonusItemToPurchase.m_CountInPack = new SafeInt(1);
                bonusItemToPurchase.m_Type = Match3BuyBonusesWindow.StartingBonusToPurchaseableBonus(m_SuitableStartingBonus);
                bonusItemToPurchase.m_Currency = Game.Currency.CurrencyType.Premium;
                switch (m_SuitableStartingBonus)
                {
                    case IntroductoryBonusesController.Match3StartingBonusType.Lightnings:
                        bonusItemToPurchase.m_Price = new SafeInt(50);
                        break;
                    case IntroductoryBonusesController.Match3StartingBonusType.Star:
                        bonusItemToPurchase.m_Price = new SafeInt(70);
                        break;
                    case IntroductoryBonusesController.Match3StartingBonusType.ExplosionAndStar:
                        bonusItemToPurchase.m_Price = new SafeInt(90);
                        break;
                }

                m_UseBonusButton.gameObject.SetActive(false);
                m_BuyBonusButton.gameObject.SetActive(true);
                m_BuyBonusCostText.text = bonusItemToPurchase.m_Price.Val.ToString();
                m_BuyBonusButton.NotFsmAction = () =>
                {
                    // The completion callback marks the bonus as in use before closing. A bought
                    // bonus is therefore applied to the replay the same way an owned one is.
                    TryBuy(bonusItemToPurchase, () =>
                    {
                        GameController.IntroductoryBonusesController.SetUsingMostEffectiveBonus(true);
                        if (onWindowClose != null)
                            onWindowClose();
                    }, false);
                };
            }
        }

        /// <summary>
        /// On the first failure it registers a retry with the purchase manager, opens the
        /// not-enough-coins window and hides this window. A failed retry only shows this window
        /// again. On success the bonus is added to state, the bonus controller is notified, a sound
        /// plays, analytics are recorded and the callback runs.
        /// </summary>
        private void TryBuy(Match3PurchaseableBonusItem itemToPurchase, Action onWindowClose, bool isRepeating)
        {
            int res;
            bool requiredSumm = m_PurchaseManager.TryBuy(itemToPurchase.m_Currency, itemToPurchase.m_Price, out res);
            if (!requiredSumm)
            {
                if (!isRepeating)
                {
                    m_PurchaseManager.SetBuyingCycleForPremiumCurrency(m_WindowAC, (() =>
                       TryBuy(itemToPurchase, onWindowClose, isRepeating: true)));

                    Map.Store.NoCoins.ShowWindow(res);
                    m_WindowAC.Hide();
                }
                else
                    m_WindowAC.Show(0.43f);
            }
            else
            {
                itemToPurchase.IncrementInState();
                GameController.BonusController.OnSomeBonusPurchased();
                SoundManager.PlaySFX("map_coins_use");

                Adapters.AnalyticsAdapter.AddBuyBonuses(itemToPurchase.m_Type.ToString());

                onWindowClose();
            }
        }
    }
}
