/*
 * Defines one magic dust store entry, nested in an otherwise empty GameCurrency component, with
 * its title, amount, price and icon name. The entry converts to and from a Hashtable keyed by the
 * field names.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Map.Store
{
    public class GameCurrency : MonoBehaviour
    {
        #region SubClasses And Enums.
        /// <summary>
        /// Позиция магической пыли.
        /// </summary>
        [Serializable]
        public class Item
        {
            [Tooltip("Заголовок магчиеской пыли.")]
            public string title;
            [Tooltip("Количество покупаемой магической пыли.")]
            public int amount;
            [Tooltip("Стоимость магической пыли.")]
            public int cost;
            [Tooltip("Текущая иконка для элемента магической пыли.")]
            public string spriteName;

            #region Methods.
            /// <summary>
            /// Отобразить данные в табличке.
            /// </summary>
            public Hashtable ToHashtable()
            {
                return new Hashtable()
                {
                    ["title"] = title,
                    ["amount"] = amount,
                    ["cost"] = cost,
                    ["spriteName"] = spriteName
                };
            }

            /// <summary>
            /// Установить данные из таблицы.
            /// </summary>
            public void SetHashtable(Hashtable ht)
            {
                // All four keys are required: a missing key throws on ToString, and a non-integer
                // amount or cost throws in int.Parse.
                title = ht["title"].ToString();
                amount = int.Parse(ht["amount"].ToString());
                cost = int.Parse(ht["cost"].ToString());
                spriteName = ht["spriteName"].ToString();
            }
            #endregion
        }
        #endregion
    }
}
