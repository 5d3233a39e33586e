/*
 * Window that offers one extra life for watching a rewarded ad. The button starts the Android ad
 * through AdsHelper. A completed ad hides the window, reports success to RenvevoAdapter, and opens
 * CommonRewardWindow with a single heart; a failed ad only shows a hint.
 */
using Game.Windows.UnityGui;
using Game.Windows.UnityGui.Currency;
using Map.Store;
using static Map.Store.Coins;
using Polymer;
using UnityEngine;
using UnityEngine.UI;

namespace Map.Store
{
	public class AdsRewardLiveWindow : MonoBehaviour
	{
		[SerializeField]
		private WindowAnimationController m_WindowFSM;

		[SerializeField]
		private UnityUISimpleButton m_closeButton;

		[SerializeField] 
		private Button _adsButton;

		void Start ()
		{
			// Adds an empty handler, so this script gives the close button no extra behaviour.
			this.m_closeButton.NotFsmAction += delegate
			{
			};

			_adsButton.onClick.AddListener(OnClickRewardAds);
		}

		private void OnClickRewardAds()
		{
			AdsHelper.instance.ShowAndroidRewardAd("RewardLive", PlayAdsFail, PlayAdsSuccess);
		}

		private void PlayAdsFail()
		{
			RenvevoManagerHint.EnqueueTask("激励视频播放失败");
		}

		private void PlayAdsSuccess()
		{
			this.m_WindowFSM.Hide(true);

			Coins.Item.Reward _reward = new Coins.Item.Reward();
			// Every other reward field keeps its default value.
			_reward.heart_icon = 1;
			
			CommonRewardWindow _window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
			RenvevoAdapter.instance.PlayRewardAdLiveSuccess();
			_window.SetReward(_reward, "观看视频奖励", null, true);
		}
	}
}
