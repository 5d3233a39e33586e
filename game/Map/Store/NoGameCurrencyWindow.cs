/*
 * Offers to cover a shortfall of game currency by spending premium currency or by watching a
 * rewarded ad. SetUpNoGameCurrencyEvent fills in the amounts, blocks the HUD and shows the window.
 * OnBuyBtnClick then either makes the exchange or, when premium currency is short, sends the
 * player through the premium purchase cycle, which calls it again afterwards. The HUD block is
 * lifted on close, after a successful exchange with no window to return to, or when a repeated
 * attempt still falls short.
 */
using Quests;
using UnityEngine;
using UnityEngine.UI;
using Game.Windows.UnityGui;

namespace Map.Store
{
	public class NoGameCurrencyWindow : MonoBehaviour
	{
		[SerializeField] WindowAnimationController m_WindowFSM;
		[Tooltip("Нехватающее количество игровой валюты")]
		public int m_amount;
		[Tooltip("Количество премиум валюты необходимое для покупки")]
		public int m_coinsAmount;
		[SerializeField] Text m_notEnoughDust;
		[SerializeField] Text m_needCoins;

		WindowAnimationController m_WindowToReturn;
		Game.Social.PurchaseManager m_PurchaseManager;

		[SerializeField]
		private UnityUISimpleButton m_closeButton;

#pragma warning disable 649
		[Header("For ads")]
		[SerializeField]
		[Tooltip("ID rewards from ads config")]
		private string AdsRewardID = "NoCurrency";
		[SerializeField] Button _adsButton;
		[SerializeField] GameObject _adsPanel;
		[SerializeField]
		[Tooltip("reward Count")]
		Text _adsCount;
		[SerializeField]
		[Tooltip("reward icon")]
		Image _adsRewardIcon;
#pragma warning restore 649

		void Start()
		{
			m_PurchaseManager = Singleton<Game.Social.PurchaseManager>.Instance;
			m_notEnoughDust.text = m_amount.ToString();
			m_needCoins.text = m_coinsAmount.ToString();
			// Closing unblocks the HUD only when none of the puzzle, dust or decoration tutorials
			// is active.
			m_closeButton.NotFsmAction += () =>
			{
				if (!Tutorial.IsTutorialActive(Tutorial.Type.Puzzle)
				    && !Tutorial.IsTutorialActive(Tutorial.Type.Dust)
				    && !Tutorial.IsTutorialActive(Tutorial.Type.Decoration))
				{
					Singleton<Map>.Instance.m_HUD.ForceBlockHud = false;
				}
			};

			_adsButton.onClick.AddListener(() => { AdsController.Instance.ShowRewardedAd(() => { AdsController.Instance.BonusApply(); }); });
		}

		public void SetUpNoGameCurrencyEvent(int dustAmount, int coinsAmount, WindowAnimationController windowToReturn = null)
		{
			// The ad reward ID is set before its reward setting is read. The ad panel appears only
			// when the ad controller reports ready.
			AdsRewardsSettings();
			AdsController.Instance.SetAnalyticsStart(Analytics.CityEventCategory.BuyNoDustWindow.ToString(), AdsController.Instance.IsReady());
			_adsPanel.SetActive(AdsController.Instance.IsReady());
			m_amount = dustAmount;
			m_coinsAmount = coinsAmount;
			m_notEnoughDust.text = m_amount.ToString();
			m_needCoins.text = m_coinsAmount.ToString();
			m_WindowToReturn = windowToReturn;
			Singleton<Map>.Instance.m_HUD.ForceBlockHud = true;
			m_WindowFSM.Show();
		}

		public void OnBuyBtnClick(bool isRepeating)
		{
			System.Collections.Hashtable analyticsQuest = new System.Collections.Hashtable();
			Quests.PuzzleQuest questGODust = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
			string currentQuestGODust = string.Empty;
			if (questGODust != null)
			{
				currentQuestGODust = questGODust.ID;
			}
			else
			{
				currentQuestGODust = "endgame";
			}
			analyticsQuest.Add("Quest", currentQuestGODust);
			m_WindowFSM.Hide(false, true);

			if (Game.State.current.PremiumCurrency.Val < m_coinsAmount)
			{
				// The callback repeats the purchase with isRepeating true and then resets the
				// purchase cycle. A repeat that still falls short goes back to the previous window
				// and does not open the no-coins window again.
				m_PurchaseManager.SetBuyingCycleForPremiumCurrency(m_WindowFSM, () =>
				{
					OnBuyBtnClick(true);
					m_PurchaseManager.ResetTheCycleOfBuyingForPremiumCurrency();
				});
				if (isRepeating)
				{
					if (m_WindowToReturn != null)
					{
						m_WindowToReturn.Show();
						// When there is a window to return to, the HUD is unblocked 0.3 seconds
						// after that window is shown.
						Tween.Delay(0.3f, () =>
						 {
							 Singleton<Map>.Instance.m_HUD.ForceBlockHud = false;
						 }).Start();

					}
					else
					{
						Singleton<Map>.Instance.m_HUD.ForceBlockHud = false;
					}
				}
				else
				{
					// Passes the shortfall. For example, a cost of 20 with 15 owned opens the
					// no-coins window with 5.
					NoCoins.ShowWindow(m_coinsAmount - Game.State.current.PremiumCurrency.Val);
				}
			}
			else
			{
				Game.State.player.PremiumCurrency -= m_coinsAmount;
				Game.State.player.GameCurrency += m_amount;

				analyticsQuest.Add("after premiumCoin", Game.State.current.PremiumCurrency.Val);
				analyticsQuest.Add("after gameCoin", Game.State.current.GameCurrency.Val);
				// The balances before the purchase are rebuilt from the new ones. With 50 premium
				// and a cost of 20, "after premiumCoin" is 30 and "premiumCoin" is 30 + 20 = 50.
				// Game currency is rebuilt the same way by subtracting the amount received.
				analyticsQuest.Add("premiumCoin", Game.State.current.PremiumCurrency.Val + m_coinsAmount);
				analyticsQuest.Add("gameCoin", Game.State.current.GameCurrency.Val - m_amount);
				analyticsQuest.Add("cost", m_coinsAmount);
				analyticsQuest.Add("gameCoin received", m_amount);
				analyticsQuest.Add("Status", "Success");
				Analytics.SendCityAnalytic(Analytics.CityEventCategory.BuyNoDustWindow, analyticsQuest);

				if (m_WindowToReturn != null)
				{
					m_WindowToReturn.Show();
				}
				else
				{
					Singleton<Map>.Instance.m_HUD.ForceBlockHud = false;
				}
			}
		}

		void AdsRewardsSettings()
		{
			AdsController.Instance.SetID(AdsRewardID);
			string prizeCount = string.Empty;
			var prizeType = AdsController.Instance.GetRewardSetting(out prizeCount);
			// The reward type names a sprite under Resources "Prizes/".
			_adsRewardIcon.sprite = Resources.Load<Sprite>(string.Format("Prizes/{0}", prizeType)) as Sprite;
			_adsCount.text = prizeCount;
		}
	}
}
