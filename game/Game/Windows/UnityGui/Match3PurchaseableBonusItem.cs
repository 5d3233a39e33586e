/*
 * Describes a purchasable bonus pack by type, count, currency and price. IncrementInState adds the
 * pack count to the player's counter for that type, and ShouldReturnToTaskWindow is true for the
 * three starting-bonus types and false for the bomb.
 */
using System;
using Game;

namespace Game.Windows.UnityGui
{
	[Serializable]
	public class Match3PurchaseableBonusItem
	{
		public Match3PurchaseableBonusType m_Type;
		public SafeInt m_CountInPack;
		/// <summary>
		/// Game currency unless the serialized data sets another one.
		/// </summary>
		public Game.Currency.CurrencyType m_Currency = Game.Currency.CurrencyType.Game;
		public SafeInt m_Price;

		public void IncrementInState()
		{
			switch (m_Type)
			{
				case Match3PurchaseableBonusType.Bomb:
					State.player.BombBonusCount += m_CountInPack;
					break;
				case Match3PurchaseableBonusType.FirstIntroductory:
					State.player.FirstStartingBonusCount += m_CountInPack;
					break;
				case Match3PurchaseableBonusType.SecondIntroductory:
					State.player.SecondStartingBonusCount += m_CountInPack;
					break;
				case Match3PurchaseableBonusType.ThirdIntroductory:
					State.player.ThirdStartingBonusCount += m_CountInPack;
					break;
			}
		}

		/// <summary>
		/// Any value outside the four listed types also returns false.
		/// </summary>
		public bool ShouldReturnToTaskWindow()
		{
			bool ret = false;

			switch (m_Type)
			{
				case Match3PurchaseableBonusType.Bomb:
					ret = false;
					break;
				case Match3PurchaseableBonusType.FirstIntroductory:
				case Match3PurchaseableBonusType.SecondIntroductory:
				case Match3PurchaseableBonusType.ThirdIntroductory:
					ret = true;
					break;
			}

			return ret;
		}

		[Serializable]
		public enum Match3PurchaseableBonusType
		{
			Bomb,
			FirstIntroductory,
			SecondIntroductory,
			ThirdIntroductory
		}
	}
}
