/*
 * Holds one event's reward as Unity-serialized data: a localized title key plus eight slots, each
 * with a count and an order. It turns that data into two outputs, a Hashtable of counts keyed by
 * analytics names and a ChestRewardSettings for the chest display. Each slot property creates an
 * empty RewardItem on its first read and stores it.
 */
using System;
using System.Collections;
using Game.Windows.UnityGui;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class EventReward : IRewards
	{
		[SerializeField] string _titleLocalizationId;

		/// <summary>
		/// One reward slot: RewardCount is the amount granted, and RewardOrder is copied into the
		/// chest's matching prize-place field.
		/// </summary>
		[Serializable]
		public class RewardItem
		{
			public int RewardCount;
			public int RewardOrder;
		}

		[SerializeField] RewardItem _premiumCoins;
		public RewardItem PremiumCoins { 
			// Because the item is created lazily, a slot missing from serialized data reads as
			// count 0 and order 0.
			get { if (_premiumCoins == null) _premiumCoins = new RewardItem(); return _premiumCoins; } 
			set { _premiumCoins = value; }
		}
		[SerializeField] RewardItem _gameCoins;
		public RewardItem GameCoins
		{
			get { if( _gameCoins == null ) _gameCoins = new RewardItem(); return _gameCoins; }
			set { _gameCoins = value; }
		}

		[SerializeField] RewardItem _firstStartBonus;
		public RewardItem FirstStartBonus
		{
			get { if (_firstStartBonus == null) _firstStartBonus = new RewardItem(); return _firstStartBonus; }
			set { _firstStartBonus = value; }
		}

		[SerializeField] RewardItem _secondStartBonus;
		public RewardItem SecondStartBonus
		{
			get { if (_secondStartBonus == null) _secondStartBonus = new RewardItem(); return _secondStartBonus; }
			set { _secondStartBonus = value; }
		}

		[SerializeField] RewardItem _thirdStartBonus;
		public RewardItem ThirdStartBonus
		{
			get { if (_thirdStartBonus == null) _thirdStartBonus = new RewardItem(); return _thirdStartBonus; }
			set { _thirdStartBonus = value; }
		}

		[SerializeField] RewardItem _hammerBonus;
		public RewardItem HammerBonus
		{
			get { if (_hammerBonus == null) _hammerBonus = new RewardItem(); return _hammerBonus; }
			set { _hammerBonus = value; }
		}

		[SerializeField] RewardItem _infinityLife;
		public RewardItem InfinityLife
		{
			get { if(_infinityLife == null) _infinityLife = new RewardItem(); return _infinityLife; }
			set { _infinityLife = value; }
		}

		[SerializeField] RewardItem _prestige;
		public RewardItem Prestige
		{
			get { if (_prestige == null) _prestige = new RewardItem(); return _prestige; } 
			set { _prestige = value; }
		}

		public string TitleLocalizationId
		{
			// A null title is replaced by an empty string, which is stored and returned.
			get { return _titleLocalizationId ?? (_titleLocalizationId = string.Empty); }
			set { _titleLocalizationId = value; }
		}

		/// <summary>
		/// Builds eight entries with fixed names; Hashtable.Add throws on a duplicate key, so each
		/// name must stay distinct.
		/// </summary>
		public Hashtable GetRewardForAnalytic()
		{
			var analyticSettings = new Hashtable();

			analyticSettings.Add("GameCurrency", _gameCoins.RewardCount);
			analyticSettings.Add("PremiumCurrency", PremiumCoins.RewardCount);
			analyticSettings.Add("InfinityLife", _infinityLife.RewardCount);
			analyticSettings.Add("IntroFirstBonus", _firstStartBonus.RewardCount);
			analyticSettings.Add("IntroSecondBonus", _secondStartBonus.RewardCount);
			analyticSettings.Add("IntroThirdBonus", _thirdStartBonus.RewardCount);
			analyticSettings.Add("InMatchBonus", _hammerBonus.RewardCount);
			analyticSettings.Add("Prestige", Prestige.RewardCount);

			return analyticSettings;
		}

		/// <summary>
		/// Copies each slot's count and order into the chest settings. Title is taken from the raw
		/// field, so it can be null where TitleLocalizationId would give an empty string.
		/// </summary>
		public ChestRewardSettings GetChestRewards() {
			var chestRewardSettings = new ChestRewardSettings();

			chestRewardSettings.Title = _titleLocalizationId;
			chestRewardSettings.PremiumCurrencyCount = PremiumCoins.RewardCount;
			chestRewardSettings.PremiumCurrencyPrizePlace = PremiumCoins.RewardOrder;
			chestRewardSettings.GameCurrencyCount = _gameCoins.RewardCount;
			chestRewardSettings.GameCurrencyPrizePlace = _gameCoins.RewardOrder;
			chestRewardSettings.IntroFirstBonusCount = _firstStartBonus.RewardCount;
			chestRewardSettings.IntroFirstBonusPrizePlace = _firstStartBonus.RewardOrder;
			chestRewardSettings.IntroSecondBonusCount = _secondStartBonus.RewardCount;
			chestRewardSettings.IntroSecondBonusPrizePlace = _secondStartBonus.RewardOrder; 
			chestRewardSettings.IntroThirdBonusCount = _thirdStartBonus.RewardCount;
			chestRewardSettings.IntroThirdBonusPrizePlace = _thirdStartBonus.RewardOrder;
			chestRewardSettings.InMatchBonusCount = _hammerBonus.RewardCount;
			chestRewardSettings.InMatchBonusPrizePlace = _hammerBonus.RewardOrder;
			chestRewardSettings.Prestige = Prestige.RewardCount;
			chestRewardSettings.PrestigePrizePlace = Prestige.RewardOrder;

			// With no infinite-life reward, the life fields keep their ChestRewardSettings
			// defaults.
			if (_infinityLife.RewardCount == 0)
				return chestRewardSettings;

			// Infinite life is sent as its count in UnlimitedLifesTime with LifesCount set to -1;
			// for RewardCount 60, the chest gets time 60 and lives -1.
			chestRewardSettings.UnlimitedLifesTime = _infinityLife.RewardCount;
			chestRewardSettings.LifesCount = -1;
			chestRewardSettings.LifesPrizePlace = _infinityLife.RewardOrder;

			return chestRewardSettings;
		}
    }
}
