/*
 * Drives the window that shows life restoration progress and lets the player refill lives with
 * premium currency. Awake caches the energy timer, game states and purchase manager before
 * OnEnable uses them; OnEnable then subscribes to the timer, which calls UpdateTimer to refresh
 * the labels, the price and both progress bars. When lives become full or infinite, UpdateTimer
 * swaps this window for the health-complete window. Buying goes through OnBuyClick; a shortfall
 * starts a premium-currency buying cycle that later re-enters OnBuyClick, and while that cycle is
 * set OnDisable leaves the HUD blocked. Entering and closing both send analytics keyed by the
 * current quest id.
 */
using System.Collections;
using Game;
using static Game.Currency;
using Game.Windows;
using Game.Windows.UnityGui;
using I2.Loc;
using Map;
using Map.Store;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
    public class LifesUnityUI : MonoBehaviour, ITimerObserverSubject
    {
        [SerializeField]
        private WindowAnimationController m_windowFsm;

        [SerializeField]
        [Tooltip("Текст, в которой будет выводиться значение таймера.")]
        private Text m_timerText;

        [SerializeField]
        [Tooltip("Слайдер прогрессбара, который отображает восстанавление жизней.")]
        private Slider m_timeSlider;

        [SerializeField]
        [Tooltip("Изоображение в виде сердца, которое служит прогрессбаром.")]
        private Image m_heartSlider;

        [SerializeField]
        private UnityUISimpleButton m_speedUpButton;
        [SerializeField]
        private GameObject iapSideInfoRoot;
        /// <summary>
        /// Side panel component, either created in Awake or found under iapSideInfoRoot;
        /// InitIAPInfo configures it on each enable.
        /// </summary>
        IAPSideInfoUnityUI iapSidInfo;

        [SerializeField]
        private Text m_speedUpButtonText;

        [SerializeField]
        private Text m_restoringLifeAmount;

        [SerializeField]
        private Text m_restoringLifeOnProgressbarAmount;

        private EnergyTimer m_energyTimer;
        /// <summary>
        /// m_currentGame is State.current and m_player is State.player; UpdateTimer reads the life
        /// counts from m_player but the bar time from m_currentGame.
        /// </summary>
        private GameState m_currentGame;
        private GameState m_player;
        private Social.PurchaseManager m_purchaseManager;

        [SerializeField]
        private UnityUISimpleButton m_CloseButton;

        /// <summary>
        /// Quest id captured in OnEnable so the close analytics event reports the same id as the
        /// enter event; it is "endgame" when there is no current quest.
        /// </summary>
        private string m_QuestId = string.Empty;

        private void Awake()
        {
            // Runs first so m_energyTimer and the state references exist when OnEnable first runs,
            // since Unity calls Awake before OnEnable.
            InitializeWindow();

            m_CloseButton.NotFsmAction += () =>
            {
                var questIdData = new Hashtable { { m_QuestId, "close" } };
                // Infinite energy is reported as -1 lives rather than as a count.
                var health = State.current.energyState.IsEnergyInfinity ? -1 : State.current.energyState.GetCurrentEnergy();
                questIdData["Lives"] = health;
                var healthData = new Hashtable { { "Health", questIdData } };
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, healthData);
            }; 
            // Creates the side info prefab from Resources only if the root has no children;
            // otherwise it reuses the existing child, searching inactive objects too.
            if (iapSideInfoRoot.transform.childCount == 0)
            {
                var iapSideInfoUnityUI = (GameObject)Instantiate(UnityEngine.Resources.Load("Windows/UUI/IAPSideInfo"));
                iapSideInfoUnityUI.transform.parent = iapSideInfoRoot.transform;
                iapSideInfoUnityUI.transform.localPosition = Vector3.zero;
                iapSideInfoUnityUI.transform.localScale = Vector3.one;
                iapSidInfo = iapSideInfoUnityUI.GetComponent<IAPSideInfoUnityUI>();
            }
            else
            {
                iapSidInfo = iapSideInfoRoot.GetComponentInChildren<IAPSideInfoUnityUI>(true);
            }
        }

        private void OnEnable()
        {
            InitIAPInfo();
            // The IsSubscribed check keeps repeated enables from adding this window twice; Notify
            // then asks the timer to report to it at once.
            if (!m_energyTimer.IsSubscribed(this))
            {
                m_energyTimer.Subscribe(this);
            }
            m_energyTimer.Notify(this);

            var quest = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
            if (quest != null)
            {
                m_QuestId = quest.ID;
            }
            else
            {
                m_QuestId = "endgame";
            }


            var questIdData = new Hashtable { { m_QuestId, "enter" } };
            var health = State.current.energyState.IsEnergyInfinity ? -1 : State.current.energyState.GetCurrentEnergy();
            questIdData["Lives"] = health;
            var healthData = new Hashtable { { "Health", questIdData } };
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, healthData);
        }

        private void OnDisable()
        {
            m_energyTimer.Unsubscribe(this);

            // The HUD block is kept while a premium buying cycle is pending or the puzzle, dust or
            // decoration tutorial is running; OnBuyClick(true) releases it after a repeated
            // purchase.
            if(!m_purchaseManager.IsBuyingCycleCurrentlySet && !Tutorial.IsTutorialActive(Tutorial.Type.Puzzle) &&
               !Tutorial.IsTutorialActive(Tutorial.Type.Dust) && !Tutorial.IsTutorialActive(Tutorial.Type.Decoration))
            {
                Map.Map.Instance.m_HUD.ForceBlockHud = false;
            }
        }

        public void UpdateTimer(int seconds)
        {
            // Full or infinite lives leave nothing to restore, so the complete window is shown and
            // this one hidden before any label is touched.
            if (m_player.energyState.IsEnergyFull || m_player.energyState.IsEnergyInfinity)
            {
                DialogsManager.GetWindowFSMUnityUI("HealthCompleteWindow").Show(0.43f);
                m_windowFsm.Hide();
                return;
            }

            var lifesAmountLeft = m_player.energyState.ToMaxEnergyLeft;

            m_restoringLifeOnProgressbarAmount.text = m_player.energyState.GetCurrentEnergy().ToString();

            // The term key ends in the number of missing lives, for example 2 missing gives
            // "hud_town_restoring_lifes2", so each count needs its own term.
            m_restoringLifeAmount.text = LocalizationManager.GetTermTranslation(string.Format("hud_town_restoring_lifes{0}", lifesAmountLeft));

            // Shown price is the refill cost, per-life cost times missing lives, for example 10 ×
            // 3 = 30; OnBuyClick charges the same product.
            m_speedUpButtonText.text = (GameConfig.m_oneRestoringEnergyCost * lifesAmountLeft).ToString();

            m_timerText.text = Misc.LeftTimeToString(seconds);

            // Algebraically the ratio equals (LifeRestoreTime - timeLeftToZero) / LifeRestoreTime,
            // so it grows from 0 to 1 as timeLeftToZero falls from LifeRestoreTime to 0; with a
            // restore time of 1800 and 600 left it is (600 - 1800) / -1800, two thirds.
            var fullRange = -GameConfig.LifeRestoreTime;
            var timeLeftToZero = m_currentGame.energyState.TimeLeftToZero();
            var offsetedTimeLeftToZero = timeLeftToZero - GameConfig.LifeRestoreTime;
            var normalized = offsetedTimeLeftToZero / fullRange;

            m_timeSlider.value = (normalized);
            m_heartSlider.fillAmount = normalized;
        }

        private void InitializeWindow()
        {
            m_timeSlider.value = m_timeSlider.minValue;
            m_heartSlider.fillAmount = 0.0f;

            // Assigned with = rather than += so only the purchase handler runs on click; false
            // marks a first attempt, not a repeat.
            m_speedUpButton.NotFsmAction = () =>
            {
                OnBuyClick(false);
            };

            m_energyTimer = Singleton<EnergyTimer>.Instance;
            m_currentGame = State.current;
            m_player = State.player;
            m_purchaseManager = Singleton<Social.PurchaseManager>.Instance;
        }

        /// <summary>
        /// isRepeating is true only when this is called back by the buying cycle registered below.
        /// </summary>
        private void OnBuyClick(bool isRepeating)
        {
            if (m_player.energyState.IsEnergyFull || m_player.energyState.IsEnergyInfinity)
            {
                return;
            }

            int missingMoney;
            var isBought = m_purchaseManager.TryBuy(CurrencyType.Premium,
                                                    m_player.energyState.ToMaxEnergyLeft * GameConfig.m_oneRestoringEnergyCost, out missingMoney);
            // Read before ChangeEnergy so it still holds the number of lives being bought, which
            // gives the cost reported to analytics.
            var cost = m_player.energyState.ToMaxEnergyLeft;

            if (!isBought)
            {
                // On a shortfall the purchase manager keeps this window and a callback that
                // retries with isRepeating true; the no-coins window gets the missing amount.
                m_purchaseManager.SetBuyingCycleForPremiumCurrency(m_windowFsm, () => OnBuyClick(true));
                NoCoins.ShowWindow(missingMoney);
            }
            else
            {
                // Refills lives by passing MaxLifeCount to ChangeEnergy.
                m_player.energyState.ChangeEnergy(GameConfig.MaxLifeCount);
                
                SoundManager.PlaySFX("map_coins_use");
                
                Hashtable analyticsData = new Hashtable();
                var quest = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
                string questId = string.Empty;
                if (quest != null)
                {
                    questId = quest.ID;
                }
                else
                {
                    questId = "endgame";
                }
                analyticsData.Add("quest_id", questId);
                analyticsData.Add("level_id", Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.GetFirstUncompletedLevel());
                analyticsData.Add("after premiumCoin", State.current.PremiumCurrency.Val);
                analyticsData.Add("after gameCoin", State.current.GameCurrency.Val);
                analyticsData.Add("cost", cost * GameConfig.m_oneRestoringEnergyCost);
                Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyHealth, analyticsData);

                // Only the repeated path releases the HUD block here, since OnDisable kept it
                // while the buying cycle was set.
                if (isRepeating)
                {
                    Map.Map.Instance.m_HUD.ForceBlockHud = false;
                }
            }
        }

        private void InitIAPInfo()
        {
            iapSidInfo.Init(IAPLinkFileType.HealthWin);
        }
    }
}
