/*
 * A serializable description of one prestige rank and its prize, with a copy helper and conversion
 * to and from a Hashtable. ToHashtable and SetHashtable use the same keys, so a table written by
 * one can be read back by the other.
 */
using Game;
using System;
using System.Collections;
using UnityEngine;

namespace Map
{
    /// <summary>
    /// Класс, содержащий в себе описание ранга
    /// </summary>
    [Serializable]
    public class PrestigeRankDescription
    {
        /// <summary>
        /// Номер ранга
        /// </summary>
        [SerializeField]
    	public SafeInt m_RankNumber;
        /// <summary>
        /// Количество престижа до ранга
        /// </summary>
        [SerializeField]
        public SafeInt m_PrestigeAmount;
        /// <summary>
        /// Тип валюты приза
        /// </summary>
        [SerializeField]
        public Game.Currency.CurrencyType m_CurrencyType;
        /// <summary>
        /// Количество валюты приза
        /// </summary>
        [SerializeField]
        public SafeInt m_CurrencyAmount;
        /// <summary>
        /// Count prize for decoration at next rank.
        /// </summary>
        [SerializeField]
        public SafeInt m_DecorationCount;
        /// <summary>
        /// Идентификатор постройки-приза
        /// </summary>
        [SerializeField]
        public string m_DecorationId = string.Empty;

    	public PrestigeRankDescription Clone()
    	{
    		// The copy keeps every prize field but gets a rank number one higher, so rank 4 yields
    		// a rank 5 entry.
    		return new PrestigeRankDescription
    		{
    			m_RankNumber = new SafeInt(m_RankNumber + 1),
    			m_PrestigeAmount = m_PrestigeAmount,
    			m_CurrencyType = m_CurrencyType,
    			m_CurrencyAmount = m_CurrencyAmount,
    			m_DecorationId = m_DecorationId,
                m_DecorationCount = m_DecorationCount
            };
    	}

    	public Hashtable ToHashtable()
    	{
    		// Numeric values are stored as strings, except the currency type, which is stored as
    		// its enum int.
    		return new Hashtable() {
    			{ "rank",        m_RankNumber.ToString()         },
    			{ "prestige",    m_PrestigeAmount.ToString()     },
    			{ "currtype",    (int)m_CurrencyType             },
    			{ "curramount",  m_CurrencyAmount.ToString()     },
    			{ "decorid",     m_DecorationId                  },
                { "decorcount",  m_DecorationCount.ToString()    }
    		};
    	}

    	public void SetHashtable(Hashtable ht)
    	{
            // Every key except prestige is read without a check; a missing key gives a null entry,
            // and ToString then throws NullReferenceException.
            SafeInt.TryParse(ht["rank"].ToString(), out m_RankNumber);
            if (ht["prestige"] != null)
                SafeInt.TryParse(ht["prestige"].ToString(), out m_PrestigeAmount);
            // ToString followed by int.Parse reads the currency type whether it was stored as an
            // int or as a string.
            m_CurrencyType      = (Game.Currency.CurrencyType)int.Parse(ht["currtype"].ToString());
            SafeInt.TryParse(ht["curramount"].ToString(), out m_CurrencyAmount);
            m_DecorationId      = ht["decorid"].ToString();
            SafeInt.TryParse(ht["decorcount"].ToString(), out m_DecorationCount);
    	}
    };
}
