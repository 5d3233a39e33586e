/*
 * Base for a level goal that counts how many pieces of one kind must be collected. Progress uses
 * two counters: the logic counter rises when the game registers a hit, and the view counter
 * catches up one step at a time as the display updates, firing OnUpdateCount or OnTargetComplete.
 * Penalties raise the goal, so the target is Quantity + Penalty, and hits after completion go to
 * the overflow counter. Subclasses set the type, description key and prefab in their constructors.
 */
using System;
using Adapters;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame {
    public class TargetBase : object
    {
        public Action OnUpdateCount;
        public Action OnTargetComplete;
        
        public enum Type
        {
            None,
            Balloon,// Шарик
            Box,    // Коробка
            Carpet, // Ковёр
            Color6,  // Разноцветный
            Stone,  // Камень
            Unicorn,// Единорог
            Weight, // Вес
            LightStar, // Звезда света
            Diamond, // Брюло
            Sand, // Песок
            CrystalBall, // Хрустальный шар
            PearlBank, // Морской Банк
            Bear, // Медведь
            MultilevelStone,// многоуровневый камень
            Flower, 
            Gift //подарок
        };
        
        protected Type m_type;
        protected SecureInt m_quantity;
        protected SecureInt m_countLogic;
        protected SecureInt m_countView;
        /// <summary>
        /// Hits received after completion; these are not part of the goal.
        /// </summary>
        protected SecureInt m_overflowCount;
        /// <summary>
        /// Added to Quantity to form the goal.
        /// </summary>
        protected SecureInt m_penaltyCount;
      protected string        m_descriptionSmall;

        protected Sprite        m_iconSmall;
        
        protected GameObject targetPref;
        public TargetBase(int quantity)
        {
            m_quantity = new SecureInt(quantity);    
        }
        
        public string Key { get; set; }
        
        public int CountLogic => m_countLogic.GetValue();
        public int CountView => m_countView.GetValue();
        public int OverflowCount => m_overflowCount.GetValue();
        public int Quantity => m_quantity.GetValue();
        public int Penalty => m_penaltyCount.GetValue();

        /// <summary>
        /// Remaining count shown to the player. For example, quantity 10, penalty 2 and view count
        /// 5 give "7".
        /// </summary>
        public string Progress => (Quantity + Penalty - CountView).ToString();

        public Sprite IconSmall
        {
            get
            {
                return m_iconSmall;
            }
        }

        public GameObject Pref
        {
            get { return targetPref; }
        }

        public string SmallDescription
        {
            get { return LocalizationAdapter.GetString(m_descriptionSmall); }
        }
        
        public Type TargetType
        {
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Complete only once the display has caught up with the logic count and both reach the
        /// goal. For example, logic 12 with view 11 is not complete yet.
        /// </summary>
        public bool IsComplete()
        {
            if (m_countLogic.GetValue() != m_countView.GetValue())
            {
                return false;
            }

            return CountLogic >= Quantity + Penalty;
        }

        /// <summary>
        /// Hits that arrive before the view catches up keep raising the logic counter, because
        /// IsComplete stays false while the two counters differ.
        /// </summary>
        public virtual void UpdateLogicTargetState()
        {
            if(!IsComplete())
                m_countLogic++;
            else
                m_overflowCount++;
        }

        /// <summary>
        /// Advances the displayed count by one, never past the logic count: a piece the start
        /// bonuses take before the game starts is counted by neither. On reaching the goal, both
        /// counters are set to exactly Quantity + Penalty, so any excess is dropped.
        /// </summary>
        public virtual void UpdateViewTargetBase()
        {
            if (IsComplete() == false && CountView < CountLogic)
            {
                m_countView++;

                if (CountView >= Quantity + Penalty)
                {
                    m_countView = m_quantity + m_penaltyCount;
                    m_countLogic = m_quantity + m_penaltyCount;
                    OnTargetComplete?.Invoke();
                }else
                    OnUpdateCount?.Invoke();
            }
        }

        /// <summary>
        /// Ignored once the target is complete; otherwise it raises the goal by one and refreshes
        /// the display.
        /// </summary>
        public void UpdatePenaltyTargetState()
        {
            if (IsComplete() == false)
            {
                m_penaltyCount++;

                OnUpdateCount?.Invoke();
            }
        }

        /// <summary>
        /// Penalty is reset so the goal becomes Quantity, and both counters are set to that value,
        /// which makes IsComplete true.
        /// </summary>
        public void ForceComplete()
        {
            m_countLogic = m_quantity;
            m_countView = m_quantity;
            m_penaltyCount = new SecureInt(0);
            OnTargetComplete?.Invoke();
        }
    }
}
