/*
 * Daily sign-in window. Awake loads the CfgDailyBonus table, which maps day numbers to rewards.
 * OnEnable reads the user's current day from RenvevoAdapter, fills each DailyBonusItem, and checks
 * every day up to the current one. After the show animation, the current day's check is punched.
 * Claiming hides the window and then grants that day's reward through CommonRewardWindow. The ad
 * button is hidden in Awake; its handler grants the reward doubled after a completed ad.
 */
using System.Collections.Generic;
using static Map.Store.Coins;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Windows.UnityGui.Currency
{
	public class DailyBonusUnityUI : WindowUnityUI
	{
		[SerializeField]
		private Image m_Fade;

		[SerializeField] 
		private Text title;
		
		[SerializeField] 
		private Image detailImg;
		
		[SerializeField] 
		private Text describe;
		
		[SerializeField]
		private UnityUISimpleButton m_closeButton;
		
		[SerializeField]
		private UnityUISimpleButton m_rewardButton;
		
		[SerializeField]
		private UnityUISimpleButton m_adsRewardButton;
		
		private WindowAnimationController m_WindowAC;

		private Dictionary<int, Item.Reward> bonusData;

		[SerializeField] 
		private DailyBonusItem[] items;

		private Item.Reward currentReward;
		
		private int index;
		
		public UnityUISimpleButton CloseButton
		{
			get
			{
				return this.m_closeButton;
			}
		}

		private void Awake ()
		{
			this.m_WindowAC = base.GetComponentInParent<WindowAnimationController>();
			this.m_closeButton.NotFsmAction = delegate()
			{
				this.m_WindowAC.Hide(true);
			};
			
			this.m_rewardButton.NotFsmAction = delegate()
			{
				this.OnClickReward(false);
			};
			
			this.m_adsRewardButton.NotFsmAction = delegate()
			{
				this.OnClickRewardAds(false);
			};
			m_adsRewardButton.gameObject.SetActive(false);
			
			TextAsset _asset = ResourceLoadHelper.GetInstance().GetRenvevoCfg("CfgDailyBonus");
			// Keys are day numbers starting at 1, and item i shows day i + 1, so the table needs
			// an entry for every item.
			bonusData = JsonConvert.DeserializeObject<Dictionary<int, Item.Reward>>(_asset.text);
			
			this.m_WindowAC.OnEndShowWindow = delegate
			{
				RewardSymbolAction();
			};
		}

		private void OnEnable()
		{
			index = RenvevoAdapter.instance.userBehaviorInfo.dailyBonusIndex;
			// dailyBonusIndex must be a key in the table and at least 1, because
			// RewardSymbolAction uses index - 1 as an item position.
			currentReward = bonusData[index];
			
			m_Fade.gameObject.SetActive(true);
			describe.text = string.Format("第{0}天", index);

			for (int _i = 0; _i < items.Length; _i++)
			{
				items[_i].Init();
				items[_i].SetReward(bonusData[_i+1]);
				// Days up to and including today are checked: with index 3, items 0, 1 and 2 show
				// the check.
				if (_i + 1 <= index)
				{
					items[_i].SetCheck(true);
				}
				else
				{
					items[_i].SetCheck(false);
				}
			}
		}

		private void GetRewardAction(Item.Reward _reward)
		{
			CommonRewardWindow _window = DialogsManager.GetWindowReference<CommonRewardWindow>("CommonRewardWindow");
			// Success is reported before the reward window opens, and closing that window runs
			// CheckPopupTask.
			RenvevoAdapter.instance.GetDailyBonusSuccess();
			_window.SetReward(_reward, "签到奖励", delegate {RenvevoAdapter.instance.CheckPopupTask();}, true);
		}

		private void RewardSymbolAction()
		{
			iTween.PunchScale(items[index - 1].check.gameObject, iTween.Hash("amount", Vector3.one * 3, "time", 1.5f));
		}

		private void OnClickReward(bool _value)
		{
			// Deferred until the hide animation ends, so the reward window replaces this one.
			m_WindowAC.OnEndHideWindow = delegate
			{
				GetRewardAction(currentReward);
			};
			m_WindowAC.Hide(true);
		}
		
		private void OnClickRewardAds(bool _value)
		{
			AdsHelper.instance.ShowAndroidRewardAd("RewardDailyBonus", PlayAdsFail, PlayAdsSuccess);
		}

		private void PlayAdsFail()
		{
			// Runs when the ad did not complete; the window stays open and nothing is granted.
			RenvevoManagerHint.EnqueueTask("激励视频播放失败");
		}

		private void PlayAdsSuccess()
		{
			m_WindowAC.OnEndHideWindow = delegate
			{
				Item.Reward _reward = new Item.Reward();
				// Every reward field is doubled: a day worth 100 coin_icon and 1 heart_icon gives
				// 200 and 2.
				_reward.Bonus_001 = currentReward.Bonus_001*2;
				_reward.Bonus_002 = currentReward.Bonus_002*2;
				_reward.Bonus_003 = currentReward.Bonus_003*2;
				_reward.Bonus_sladge = currentReward.Bonus_sladge*2;
				_reward.coin_icon = currentReward.coin_icon * 2;
				_reward.dust_icon = currentReward.dust_icon * 2;
				_reward.heart_icon = currentReward.heart_icon * 2;
				_reward.heart_infinite_icon = currentReward.heart_infinite_icon * 2;

				GetRewardAction(_reward);
			};
			m_WindowAC.Hide(true);
		}

		private void OnDisable()
		{
			m_Fade.gameObject.SetActive(false);
		}
	}
}
