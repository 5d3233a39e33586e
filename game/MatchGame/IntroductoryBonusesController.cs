/*
 * Keeps the starting bonuses chosen for a match. SetBonuses takes three BonusSettings, copies each
 * entry's activation flag into its own field and snapshots those flags into a Hashtable for
 * analytics. The flags can be read back, cleared or returned through ref parameters. Quantities
 * stay in the settings array until SaveBonusSettings writes each one into the player's state by
 * bonus type. The most-effective bonus type and whether to apply it are stored separately and are
 * only read back.
 */
using System;
using System.Collections;

namespace MatchGame
{
	/// <summary>
	/// Контроллер вручения бонусов вступления
	/// </summary>
	public class IntroductoryBonusesController : UnityEngine.MonoBehaviour
	{
		public enum Match3StartingBonusType
		{
			Lightnings, // Молнии
			Star, // Полёт суперзвезды
			ExplosionAndStar // Взрыв и полёт суперзвезды
		}
		
		/// <summary>
		/// One bonus slot; m_bonusQuantity is the count that IsBonusLeft checks and
		/// SaveBonusSettings writes out.
		/// </summary>
		public struct BonusSettings
		{
			public Match3StartingBonusType type;
			public int       m_bonusQuantity;
			public bool      m_BonusActivate;
		}

		private Action m_onComplete;

		BonusSettings[] m_bonusSettings;

		bool m_IsFirstBonusActive = false;
		bool m_IsSecondBonusActive = false;
		bool m_IsThirdBonusActive = false;

		Match3StartingBonusType m_MostEffectiveBonus = Match3StartingBonusType.Lightnings;
		
		bool m_ApplyMostEffectiveBonus = false;
		
		/// <summary>
		/// Analytics snapshot keyed "First", "Second" and "Third"; it stays null until SetBonuses
		/// runs.
		/// </summary>
		Hashtable bonusses;
		
		public bool IsFirstBonusActive
		{
			get { return m_IsFirstBonusActive; }
		}

		public bool IsSecondBonusActive
		{
			get { return m_IsSecondBonusActive; }
		}

		public bool IsThirdBonusActive
		{
			get { return m_IsThirdBonusActive; }
		}

		public Match3StartingBonusType MostEffectiveBonus
		{
			get { return m_MostEffectiveBonus; }
		}

		public bool ApplyMostEffectiveBonus
		{
			get { return m_ApplyMostEffectiveBonus; }
		}
		
		// параметры и информация об активности бонусов
		public void SetBonuses(params BonusSettings[] bonusesActivities)
		{
			// The array reference is kept as passed, not copied. The caller must give at least
			// three entries, since indices 0 to 2 are read.
			m_bonusSettings = bonusesActivities;
			m_IsFirstBonusActive = bonusesActivities[0].m_BonusActivate;
			m_IsSecondBonusActive = bonusesActivities[1].m_BonusActivate;
			m_IsThirdBonusActive = bonusesActivities[2].m_BonusActivate;
			
			SetData(m_IsFirstBonusActive, m_IsSecondBonusActive, m_IsThirdBonusActive);
		}

		void SetData(bool mIsFirstBonusActive, bool mIsSecondBonusActive, bool mIsThirdBonusActive)
		{
			bonusses = new Hashtable
			{
				{"First", mIsFirstBonusActive},
				{"Second", mIsSecondBonusActive},
				{"Third", mIsThirdBonusActive}
			};
		}

		
		// получить состояния бонусов
		public void GetBonusses(ref bool mFirstBonusActive, ref bool mSecondBonusActive, ref bool mThirdBonusActive)
		{
			mFirstBonusActive = m_IsFirstBonusActive;
			mSecondBonusActive = m_IsSecondBonusActive;
			mThirdBonusActive = m_IsThirdBonusActive;
		}

		public BonusSettings[] GetBonusSettings()
		{
			return m_bonusSettings;
		}
		
		public void SetMostEffectiveBonus(Match3StartingBonusType bestBonus)
		{
			m_MostEffectiveBonus = bestBonus;
		}
		
		public void SetUsingMostEffectiveBonus(bool use)
		{
			m_ApplyMostEffectiveBonus = use;
		}

		public bool IsBonusLeft(Match3StartingBonusType bonusType)
		{
			// Indexes by the enum's value, so the settings must be ordered Lightnings, Star,
			// ExplosionAndStar (0, 1, 2); for example, Star reads entry 1.
			return m_bonusSettings[(int)bonusType].m_bonusQuantity > 0;
		}

		public void SaveBonusSettings()
		{

			for (int i = 0; i < m_bonusSettings.Length; i++)
			{
				// Each entry's own type, not its position in the array, picks the player field it
				// is written to.
				SetBonusCount(m_bonusSettings[i].type, m_bonusSettings[i].m_bonusQuantity);
			}
		}

		public void ClearingSelectedBonuses()
		{
			// Only the local flags are reset; the analytics Hashtable and the settings array keep
			// their values.
			m_IsFirstBonusActive = false;
			m_IsSecondBonusActive = false;
			m_IsThirdBonusActive = false;
		}

		public Hashtable GetActivateBonusesForAnalytic()
		{
			return bonusses;
		}
		
		private void SetBonusCount(Match3StartingBonusType type, int value)
		{
			// A type outside the three cases writes nothing.
			switch (type)
			{
				case Match3StartingBonusType.Lightnings:
					Game.State.player.FirstStartingBonusCount = new SafeInt(value);
					break;
				case Match3StartingBonusType.Star:
					Game.State.player.SecondStartingBonusCount = new SafeInt(value);
					break;
				case Match3StartingBonusType.ExplosionAndStar:
					Game.State.player.ThirdStartingBonusCount = new SafeInt(value);
					break;
			}
		}
	}
}
