/*
 * Sells one Match-3 bonus pack at a time for premium currency. A caller turns a starting or
 * in-game bonus type into a purchaseable type with one of the static converters, then passes it to
 * SetBonusType, which finds the matching good and fills in the icon, count and price. Awake wires
 * the buy button, slides the coins panel in and out together with the window's show and hide
 * animations, and reopens the task window on close when the game is not in the Playing state.
 * OnBuyClick tries the purchase; if coins are short it hands off to the no-coins store and runs
 * itself again once coins have been bought.
 */
using System.Collections.Generic;
using static Analytics;
using Game.Social;
using JetBrains.Annotations;
using MatchGame;
using Newtonsoft.Json;
using static Tween;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace Game.Windows.UnityGui
{
	public class Match3BuyBonusesWindow : MonoBehaviour
	{
		//By design, these lists have the same length and order: all bonuses (e.g Bomb) go in the same order.
		[SerializeField] private List<Match3PurchaseableBonusItem> m_AllGoods = new List<Match3PurchaseableBonusItem>(); //Information about each good
		[SerializeField] private List<Sprite> m_AllBonusesIcons = new List<Sprite>(); //Each bonus has an icon to show
		[SerializeField] private WindowAnimationController m_windowFsm;
		[SerializeField] private Image m_BonusIcon;
		[SerializeField] private Text m_BonusCountLabel;
		[SerializeField] private Text m_BonusPriceLabel;
		[SerializeField] private Button m_BuyButton;
		[SerializeField] private UnityUISimpleButton m_CloseButton;

		/// <summary>
		/// Set by SetBonusType and read by OnBuyClick, so SetBonusType has to run before the buy
		/// button is pressed; it stays null when the lookup finds no good.
		/// </summary>
		private Match3PurchaseableBonusItem m_CurrentPurchase = null;
		private PurchaseManager m_PurchaseManager;

		[SerializeField]
		private RectTransform _panelIcon;

		[SerializeField]
		private UnityEngine.UI.Text _coinsText;


		public Match3BuyBonusesWindow()
		{
		}

		private void OnEnable()
		{
			// The balance may change while the window is hidden, so it is re-read each time the
			// window is enabled.
			_coinsText.text = State.player.PremiumCurrency.Val.ToString();
		}
		
		private void Awake()
		{
			m_PurchaseManager = Singleton<PurchaseManager>.Instance;
			m_BuyButton.onClick.AddListener(() => OnBuyClick(false));
			
			UguiHud guiHud = global::Map.Map.Instance.m_HUD;


			// The panel is registered with the HUD first, then placed at the X the HUD returns for
			// the hidden state (the same value the hide tween moves to), so the panel starts off
			// screen.
			guiHud.CreateHUDPosition(_panelIcon.gameObject, TutorialArrow.Side.Left);
			_panelIcon.localPosition = new Vector2(guiHud.GetHUDPosition(_panelIcon.gameObject, true),  _panelIcon.anchoredPosition.y);
			
			Base showCoins = Tween.Move(_panelIcon, 0.45f, 0f).ToX(guiHud.GetHUDPosition(_panelIcon.gameObject, false)).Ease(EaseType.BackOut);
			Base hideCoins = Tween.Move(_panelIcon, 0.45f, 0f).ToX(guiHud.GetHUDPosition(_panelIcon.gameObject, true)).Ease(EaseType.BackOut);
			
			
			// Both tweens are built once in Awake and restarted each time the window starts to
			// show or hide.
			m_windowFsm.OnStartShowWindow = () => showCoins.RealTime.Start();
			m_windowFsm.OnStartHideWindow = () => hideCoins.RealTime.Start();
			
			m_CloseButton.NotFsmAction = () =>
			{
				// During play, closing only hides this window; outside play the task window is
				// reopened instead.
				if (GameControllerBase.Instance.State != GameController.GameState.Playing)
				{
					WindowAnimationController task = DialogsManager.GetWindowFSMUnityUI("M3GameTaskWindow", "Match3/");
					task.Show();
				}
			};
		}
		public static Match3PurchaseableBonusItem.Match3PurchaseableBonusType StartingBonusToPurchaseableBonus(IntroductoryBonusesController.Match3StartingBonusType startingBonus)
		{
			// Only the three listed starting bonuses have a mapping; any other value logs an error
			// and falls back to Bomb, so the caller still gets a valid type.
			switch (startingBonus)
			{
				case IntroductoryBonusesController.Match3StartingBonusType.Lightnings:
					return Match3PurchaseableBonusItem.Match3PurchaseableBonusType.FirstIntroductory;
				case IntroductoryBonusesController.Match3StartingBonusType.Star:
					return Match3PurchaseableBonusItem.Match3PurchaseableBonusType.SecondIntroductory;
				case IntroductoryBonusesController.Match3StartingBonusType.ExplosionAndStar:
					return Match3PurchaseableBonusItem.Match3PurchaseableBonusType.ThirdIntroductory;
			}
			Debug.LogError("Tried to buy an unknown bonus");
			return Match3PurchaseableBonusItem.Match3PurchaseableBonusType.Bomb;
		}

		public static Match3PurchaseableBonusItem.Match3PurchaseableBonusType GameBonusToPurchaseableBonus(BonusController.BonusType gameBonus)
		{
			// Only BombBonus maps directly; every other value logs an error and also returns Bomb.
			switch (gameBonus)
			{
				case BonusController.BonusType.BombBonus:
					return Match3PurchaseableBonusItem.Match3PurchaseableBonusType.Bomb;
			}
			Debug.LogError("Tried to buy an unknown bonus");
			return Match3PurchaseableBonusItem.Match3PurchaseableBonusType.Bomb;
		}

		public void SetBonusType(Match3PurchaseableBonusItem.Match3PurchaseableBonusType bonusType)
		{
			// List.Find returns null when no good has the requested type, which the next check
			// handles.
			m_CurrentPurchase = m_AllGoods.Find((Match3PurchaseableBonusItem good) => good.m_Type == bonusType);

			if (m_CurrentPurchase == null)
			{
				Debug.LogError("Tried to buy an unknown bonus");
				return;
			}

			//By design, these all have the same length.
			m_BonusIcon.sprite = m_AllBonusesIcons[(int)m_CurrentPurchase.m_Type];
			m_BonusCountLabel.text = m_CurrentPurchase.m_CountInPack.Val.ToString();
			m_BonusPriceLabel.text = m_CurrentPurchase.m_Price.Val.ToString();
			_coinsText.text = State.player.PremiumCurrency.Val.ToString();
		}

		private void OnBuyClick(bool isRepeating)
		{
			int cost;
			// Cost is filled by TryBuy and passed on to the no-coins window when the purchase
			// fails.
			bool cBuyResult = m_PurchaseManager.TryBuy(m_CurrentPurchase.m_Currency, (int)m_CurrentPurchase.m_Price, out cost);
			_coinsText.text = State.player.PremiumCurrency.Val.ToString();

			if (!cBuyResult)
			{
				// On the first failure a callback is registered that reruns this method with
				// isRepeating true after premium currency is bought, the store opens and this
				// window hides; if that retry fails too, the window is shown again rather than
				// restarting the cycle.
				if (!isRepeating)
				{
					m_PurchaseManager.SetBuyingCycleForPremiumCurrency(m_windowFsm, () => OnBuyClick(true));
					global::Map.Store.NoCoins.ShowWindow(cost);
					
					m_windowFsm.Hide();
				}
				else
				{
					m_windowFsm.Show();
				}
				return;
			}
			
			// Only a successful purchase reaches this point: the pack is credited, then the bonus
			// controller is notified.
			m_CurrentPurchase.IncrementInState();
			MatchGame.GameControllerBase.BonusController.OnSomeBonusPurchased();

			SoundManager.PlaySFX("map_coins_use");
			m_windowFsm.Hide();
			if(m_CurrentPurchase.ShouldReturnToTaskWindow())
			{
				WindowAnimationController task = DialogsManager.GetWindowFSMUnityUI("M3GameTaskWindow", "Match3/");
				task.Show();
			}
			Adapters.AnalyticsAdapter.AddBuyBonuses(m_CurrentPurchase.m_Type.ToString());
		}
	}
}
