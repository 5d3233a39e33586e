/*
 * Holds a desire's configured quest, character, possible buildings, timeout and reward, together
 * with its runtime state, and converts all of it to and from a Hashtable with short string keys.
 * Clone copies only the configured fields, leaving state, counts, building id, phrase and timer
 * times at their defaults. SetHashtable reads each value through ToString and parses it, so values
 * stored as numbers or as strings load the same way.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Quests
{
	[Serializable]
	public class CharacterDesireDescription
	{
		[Serializable]
		public struct DesireBuildingDescription
		{
			public string m_BuildingId;

			public int m_MinBuildingsCount;
			public int m_MaxBuildingsCount;

			public string m_CitizenPhraseLocalizationId;

			/// <summary>
			/// The keys here must match those read by SetHashtable below.
			/// </summary>
			public Hashtable ToHashtable()
			{
				return new Hashtable { { "buildingId", m_BuildingId }, { "minBuilds", m_MinBuildingsCount }, { "maxBuilds", m_MaxBuildingsCount }, { "phraseId", m_CitizenPhraseLocalizationId } };
			}

			public void SetHashtable(Hashtable h)
			{
				// Every key must be present; a missing key yields null, and calling ToString on it
				// throws.
				m_BuildingId = h["buildingId"].ToString();
				m_MinBuildingsCount = int.Parse(h["minBuilds"].ToString());
				m_MaxBuildingsCount = int.Parse(h["maxBuilds"].ToString());
				m_CitizenPhraseLocalizationId = h["phraseId"].ToString();

			}
		}

		public enum DesireRewardType
		{
			Prestige,
			PremiumCurrency,
		}

		public string m_QuestId = "some_quest";
		public CitizenName m_Character;
		public DesireBuildingDescription[] m_PossibleBuildings;

		public int m_Timeout;

		[SerializeField]
		public DesireRewardType m_RewardType;
		[SerializeField]
		public SafeInt m_RewardAmount;

		[HideInInspector]
		public double m_TimerStartTime;

		[HideInInspector]
		public double m_TimerEndTime;

		[HideInInspector]
		public CharacterDesire.CharacterDesireState m_State;

		[HeaderAttribute("Computable fields")]
		[HideInInspector]
		public string m_BuildingId = string.Empty;

		/// <summary>
		/// -1 marks a count that has not been set yet.
		/// </summary>
		[HideInInspector]
		public int m_BuildingsCreatedCount = -1;

		[HideInInspector]
		public int m_BuildingsToCreateCount = -1;

		[SerializeField]
		public string m_CharacterPhrase = string.Empty;

		/// <summary>
		/// The suffix keeps the clone's quest id distinct from the source's. The array elements are
		/// structs, so copying them one by one gives the clone its own entries.
		/// </summary>
		public CharacterDesireDescription Clone()
		{
			var result = new CharacterDesireDescription();

			result.m_QuestId = m_QuestId + "_clone";

			result.m_Character = m_Character;

			if (m_PossibleBuildings != null)
			{
				result.m_PossibleBuildings = new DesireBuildingDescription[m_PossibleBuildings.Length];

				for (int i = 0; i < m_PossibleBuildings.Length; i++)
				{
					result.m_PossibleBuildings[i] = m_PossibleBuildings[i];
				}
			}

			result.m_Timeout = m_Timeout;

			result.m_RewardType = m_RewardType;
			result.m_RewardAmount = m_RewardAmount;

			return result;
		}

		/// <summary>
		/// Assumes m_PossibleBuildings is not null. The reward amount is written as a string and
		/// read back with SafeInt.TryParse.
		/// </summary>
		public Hashtable ToHashtable()
		{
			var ht = new Hashtable();
			ht["questid"] = m_QuestId;

			ht["char"] = (int)m_Character;

			var possibleBuildings = new ArrayList();

			for (int i = 0; i < m_PossibleBuildings.Length; i++)
			{
				possibleBuildings.Add(m_PossibleBuildings[i].ToHashtable());
			}

			ht["possiblebuildings"] = possibleBuildings;
			ht["timeout"] = m_Timeout;

			ht["rewardtype"] = (int)m_RewardType;
			ht["rewardamount"] = m_RewardAmount.ToString();

			ht["state"] = ((int)m_State);
			ht["buildingid"] = m_BuildingId;
			ht["curbuilds"] = m_BuildingsCreatedCount;
			ht["builds"] = m_BuildingsToCreateCount;

			ht["phrase"] = m_CharacterPhrase;

			ht["timerstart"] = m_TimerStartTime;
			ht["timerfinal"] = m_TimerEndTime;

			return ht;
		}

		public void SetHashtable(Hashtable ht)
		{
			m_QuestId = ht["questid"].ToString();
			m_Character = (CitizenName)int.Parse(ht["char"].ToString());

			// Without a possiblebuildings entry, the current array is kept.
			if (ht["possiblebuildings"] != null)
			{
				var arrList = (ArrayList)ht["possiblebuildings"];
				m_PossibleBuildings = new DesireBuildingDescription[arrList.Count];
				for (int i = 0; i < arrList.Count; i++)
				{
					// Calling SetHashtable on the array element updates the stored struct in
					// place, because array elements are variables.
					m_PossibleBuildings[i].SetHashtable(arrList[i] as Hashtable);
				}
			}
			m_Timeout = int.Parse(ht["timeout"].ToString());

			m_RewardType = (DesireRewardType)(int.Parse(ht["rewardtype"].ToString()));
			SafeInt.TryParse(ht["rewardamount"].ToString(), out m_RewardAmount);

			m_BuildingId = ht["buildingid"].ToString();
			// Absent counts default to 0 created and 1 to create, so a loaded desire then needs
			// one building.
			if (ht["curbuilds"] != null)
			{
				m_BuildingsCreatedCount = int.Parse(ht["curbuilds"].ToString());
			}
			else
			{
				m_BuildingsCreatedCount = 0;
			}

			if(ht["builds"] != null)
			{
				m_BuildingsToCreateCount = int.Parse(ht["builds"].ToString());
			}
			else
			{
				m_BuildingsToCreateCount = 1;
			}

			m_CharacterPhrase = ht["phrase"].ToString();

			m_TimerStartTime = double.Parse(ht["timerstart"].ToString());
			m_TimerEndTime = double.Parse(ht["timerfinal"].ToString());

			// The state is restored last, after every other field has been parsed.
			m_State = (CharacterDesire.CharacterDesireState)(int.Parse(ht["state"].ToString()));
		}
	}
}
