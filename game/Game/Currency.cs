/*
 * Holds a cost with a Game or Premium currency type and converts it to and from a Hashtable,
 * writing cost as a string and type as its enum number.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Game
{
    public class Currency
    {
        public enum CurrencyType
        {
            Game,
            Premium,
        }

        public SafeInt Cost;
        CurrencyType m_type;

        public CurrencyType Type { get { return m_type; } set { m_type = value; } }

        public Currency()
        {
            // A Currency made without arguments is a Game-currency cost.
            m_type = CurrencyType.Game;
        }

        public Currency(CurrencyType type)
        {
            m_type = type;
        }

        public Hashtable ToHashtable()
        {
            return new Hashtable {
                { "cost" , Cost.ToString() },
                { "type" , (int)m_type },
            };
        }

        /// <summary>
        /// Missing keys leave the current values unchanged. The type is read back by number, so
        /// Premium round-trips as 1, and non-numeric type text makes int.Parse throw.
        /// </summary>
        public void SetHashtable(Hashtable ht)
        {
            if (ht.ContainsKey("cost"))
                SafeInt.TryParse(ht["cost"].ToString(), out Cost);
            if (ht.ContainsKey("type"))
                m_type = (CurrencyType)int.Parse(ht["type"].ToString());
        }
    }
}
