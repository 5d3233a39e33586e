/*
 * Drives the level-complete window. OnEnable hides every button first, then either shows the
 * win-counter panel or goes straight to RefreshPageEnd; on the panel path, the end buttons appear
 * only after the panel hands a reward, or null, to ApplyWinCounterReward. Share and rewarded-ad
 * successes build a reward, move this window off-screen to y 10000 and open the shared
 * CommonRewardWindow. When that window closes, its callback relocks touch and restores this window
 * to y 65. Continue hides the window, unlocks touch and finishes the match only when the level
 * targets are complete.
 */
using static Map.Store.Coins;
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui.Currency
{
	using System.Collections;

	using cn.sharesdk.unity3d;

	public class GameCompleteUnityUI : WindowUnityUI
	{
		[SerializeField] private Image m_Fade;
		
		[SerializeField] private Text m_RewardAmount;

		[SerializeField] private UnityUISimpleButton m_continueButton;

		[SerializeField] private UnityUISimpleButton m_rewardAdButton;

		[SerializeField] private UnityUISimpleButton m_shareButton;

		[SerializeField]
		private GameObject winCounterEventRoot;

		/// <summary>
		/// Panel cloned in Awake from the WinCounterEvent resource prefab; its result callback is
		/// ApplyWinCounterReward.
		/// </summary>
		private WinCounterEventUnityUI winCounterEvent;

		public UnityUISimpleButton CloseButton
		{
			get
			{
				return this.m_continueButton;
			}
		}

		/// <summary>
		/// Reward built by a share or ad success and handed to CommonRewardWindow for display.
		/// </summary>
		private Item.Reward currentReward;

		#region Defualt unity methods.
		
		private void Awake()
		{
			m_WindowAC = GetComponentInParent<WindowAnimationController>();

			// Hiding and unlocking run on every press, but FinishGame is called only when the
			// target controller reports all logic-state targets completed.
			m_continueButton.NotFsmAction = () =>
			{
				m_WindowAC.Hide();
				TouchLocker.Unlock();
                if (GameControllerBase.TargetController.IsLogicStatesTargetsCompleted())
                    MatchLogic.Instance.FinishGame();
			};

			m_rewardAdButton.NotFsmAction = ()=>
			{
				this.OnClickBtnRewardAd();
			};

			m_shareButton.NotFsmAction = () =>
			{
				this.OnClickBtnShare();
			};

			// The prefab is cloned only into an empty root, so the panel is never duplicated under
			// it; it starts hidden and OnEnable decides whether to show it.
			if (winCounterEventRoot.transform.childCount == 0)
			{
				GameObject winEventPre = GameObject.Instantiate<GameObject>(UnityEngine.Resources.Load<GameObject>("Windows/UUI/WinCounterEvent"));
				winEventPre.transform.parent = winCounterEventRoot.transform;
				winEventPre.transform.localPosition = Vector3.zero;
				winEventPre.transform.localScale = Vector3.one;
				winCounterEvent = winEventPre.GetComponent<WinCounterEventUnityUI>();
				winCounterEvent.Init (ApplyWinCounterReward);
				winCounterEventRoot.SetActive(false);
			}
		}

		private bool showBtnShare;
		private bool showBtnAd;

		private WindowAnimationController m_WindowAC;
		/// <summary>
		/// Awake runs before the first OnEnable, so the button actions and panel are ready here.
		/// Reward-ad loading is requested on every enable so an ad can be ready before the ad
		/// button is pressed.
		/// </summary>
		private void OnEnable()
		{
            AdsHelper.instance.LoadRewardAd();
			m_Fade.gameObject.SetActive(true);
			this.RefreshPage();
			// RefreshPage has just deactivated the panel root, so it must be reactivated after
			// that call; the end buttons are then left to ApplyWinCounterReward.
			if (RenvevoAdapter.instance.winCounterEventActive) {
				RenvevoAdapter.instance.WinCounterSuccess ();
				winCounterEventRoot.SetActive(true);
				winCounterEvent.RefreshPage ();
				this.SendAnalysisWinCounterEvent (RenvevoAdapter.instance.userBehaviorInfo.winCounter);
			} else {
				this.RefreshPageEnd ();
			}
		}

		private void OnClickBtnShare(bool _value = false)
		{
			WindowsLocker.Lock(0);
			ShareHelper.instance.Share(ShareResult);
		}

		private void OnClickBtnRewardAd(bool _value = false)
		{
			WindowsLocker.Lock(0);
			AdsHelper.instance.ShowRewardAd("caltelin_shipin", AdsClose, AdsGiven);
		}

		/// <summary>
		/// The share button is hidden after any result, so sharing is offered once per showing;
		/// only Success grants the reward of 2 heart_icon.
		/// </summary>
		private void ShareResult(ResponseState _state)
		{
			WindowsLocker.Unlock();
			m_shareButton.gameObject.SetActive(false);
			if(_state == ResponseState.Success)
			{
				RenvevoAdapter.instance.ShareSuccess();
				this.currentReward = new Item.Reward();
				this.currentReward.heart_icon = 2;
				// Moved far off-screen rather than hidden, so the window stays enabled and
				// OnEnable does not run again when the reward window closes.
				this.transform.localPosition = new Vector3(0, 10000, 0);
				CommonRewardWindow window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
				window.SetReward(this.currentReward, "获得奖励", ()=>{
					TouchLocker.Lock();
					this.transform.localPosition = new Vector3(0, 65, 0);
				});
			}
		}

		/// <summary>
		/// Runs when the ad closes, whether or not the reward was earned, releasing the window lock
		/// taken in OnClickBtnRewardAd.
		/// </summary>
		private void AdsClose()
		{
			WindowsLocker.Unlock();
			this.m_rewardAdButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Grants 20 coin_icon and reports the ad success to the adapter before the reward window
		/// is filled.
		/// </summary>
		private void AdsGiven()
		{
			this.currentReward = new Item.Reward();
			this.currentReward.coin_icon = 20;
			this.transform.localPosition = new Vector3(0, 10000, 0);
			CommonRewardWindow window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
			RenvevoAdapter.instance.PlayRewardAdSuccess();
			window.SetReward(this.currentReward, "获得奖励", ()=>{
				TouchLocker.Lock();
				this.transform.localPosition = new Vector3(0, 65, 0);
			});
		}

		/// <summary>
		/// A null reward means nothing to grant, so the end buttons are shown at once.
		/// </summary>
		private void ApplyWinCounterReward(Item.Reward _reward) {
			if(_reward == null) {
				this.RefreshPageEnd ();
				return;
			}

			transform.localPosition = new Vector3(0, 10000, 0);
			var window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
			// Each starting-bonus quantity is raised by its matching reward field, then saved back
			// as a whole array; for example a Lightnings quantity of 3 with Bonus_001 = 2 becomes
			// 5.
			if (_reward.Bonus_001 > 0 || _reward.Bonus_002 > 0 || _reward.Bonus_003 > 0)
			{
				IntroductoryBonusesController.BonusSettings[] bonuses = GameControllerBase.IntroductoryBonusesController.GetBonusSettings();
				for (int i = 0; i < bonuses.Length; i++)
				{
					int bonuscount = 0;
					if (bonuses[i].type == IntroductoryBonusesController.Match3StartingBonusType.Lightnings)
					{
						bonuscount = bonuses[i].m_bonusQuantity + _reward.Bonus_001;
					}
					else if (bonuses[i].type == IntroductoryBonusesController.Match3StartingBonusType.Star)
					{
						bonuscount = bonuses[i].m_bonusQuantity + _reward.Bonus_002;
					}
					else if (bonuses[i].type == IntroductoryBonusesController.Match3StartingBonusType.ExplosionAndStar)
					{
						bonuscount = bonuses[i].m_bonusQuantity + _reward.Bonus_003;
					}
					bonuses[i].m_bonusQuantity = bonuscount;
				}
				GameControllerBase.IntroductoryBonusesController.SetBonuses(bonuses);
			}

			RenvevoAdapter.instance.RewardApply(_reward);
			window.SetReward (_reward, "获得奖励", () => {
				TouchLocker.Lock();
				transform.localPosition = new Vector3(0, 65, 0);
				// The end buttons appear only once the reward window has closed.
				this.RefreshPageEnd();
			}, false);
		}

		/// <summary>
		/// Resets both optional-button flags and hides all buttons and the panel, so each showing
		/// starts from a blank page.
		/// </summary>
		private void RefreshPage()
		{
			this.showBtnAd = false;
			this.showBtnShare = false;
			m_shareButton.gameObject.SetActive(false);
			m_rewardAdButton.gameObject.SetActive(false);
			m_continueButton.gameObject.SetActive(false);
			this.winCounterEventRoot.SetActive (false);
			if(!string.IsNullOrEmpty(GameController.MatchParams.EventId))
			{
				return;
			}
		}

		/// <summary>
		/// Continue is always shown here; the ad and share buttons appear only when their flags are
		/// set.
		/// </summary>
		private void RefreshPageEnd() {
			if (this.showBtnAd) {
				this.m_rewardAdButton.gameObject.SetActive (true);
			}

			if (this.showBtnShare) {
				this.m_shareButton.gameObject.SetActive (true);
			}
			this.m_continueButton.gameObject.SetActive(true);
		}

		private void OnDisable()
		{
			m_Fade.gameObject.SetActive(false);
		}

		#endregion // Default unity methods.

		/// <summary>
		/// Sends one analytic keyed by the current level id, with a nested table holding the
		/// formatted standard time and the win count.
		/// </summary>
		void SendAnalysisWinCounterEvent(int _winCounter){

			Hashtable props = new Hashtable ();

			Hashtable winCounterEvent = new Hashtable ();
			winCounterEvent ["TimeStamp"] = ResourceLoadHelper.GetStandardTime ().ToString ("yyyy-MM-dd HH:mm:ss");
			winCounterEvent ["WinCounter"] = _winCounter;
			props.Add ("WinCounterEvent",winCounterEvent);
			Analytics.SendMatch3Analytic (GameControllerBase.Instance.m_levelID, props);

		}

	}
}
