/*
 * Models a colourless bear that starts locked, with TryKill answering false until Unlock is
 * called. It falls in the drop-down pass but not the upward one. It can enter a teleport but not
 * leave one, the reverse of the balloon. It answers true to IsHammerDestroy but is never swapped,
 * directly or through a bonus.
 */
using System;
using DG.Tweening;

using UnityEngine;

namespace MatchGame
{
    public class GameElementBear : GameElementBase
    {
        /// <summary>
        /// Row and column start at 0 and are neither read nor written in this class; NonSerialized
        /// keeps them out of Unity serialization.
        /// </summary>
        [NonSerialized]
        public int m_Row = 0;
        
        [NonSerialized]
        public int m_Column = 0;

        /// <summary>
        /// Lock flag; nothing in this class sets it back to true after Unlock.
        /// </summary>
        private bool m_isLocked = true;

        public override GameElementBase.ElementType GetElementType()
        {
            return GameElementBase.ElementType.Bear;
        }

        public override bool TryKill()
        {
            return !m_isLocked;
        }

        public override bool CanDropDown()
        {
            return true;
        }

        public override bool CanMoveDown()
        {
            return false;
        }

        public override bool CanSelectable()
        {
            return true;
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            return false;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return false;
        }

        /// <summary>
        /// The description holds only the type, with no colour.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            var description = new GameObjectsFactory.ElementDescription();
            description.m_type = GameElementBase.ElementType.Bear;
            return description;
        }
        
        public void Unlock()
        {
            m_isLocked = false;
        }
        
        public override bool CanUseInTeleport()
        {
            return true;
        }

        public override bool CanUseOutTeleport()
        {
            return false;
        }

        public override bool CanShuffled()
        {
            return false;
        }

        public override bool CanDestroyElementUnder()
        {
            return true;
        }

        public override bool IsHammerDestroy()
        {
            return true;
        }

        public override GameElementColor.Color GetColorForMatch()
        {
            return GameElementColor.Color.None;
        }

        public override bool CanFlySunToElement()
        {
            return false;
        }

        public override bool CanStarFallOnThisElement()
        {
            return false;
        }

        public override bool CanBeUsePossibleMatch()
        {
            return true;
        }
    }
}
