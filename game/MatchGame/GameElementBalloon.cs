/*
 * Models a colourless balloon that starts locked: TryKill answers false until Unlock clears the
 * flag, and no method here locks it again. It refuses the drop-down pass but accepts the upward
 * one, and it can come out of a teleport but not enter one. It answers false to the shuffle,
 * hammer, sun and star queries, has no match colour, and may swap with a null neighbour or one of
 * the listed types.
 */
using DG.Tweening;
using UnityEngine;

namespace MatchGame
{
    public class GameElementBalloon : GameElementBase
    {
        private bool m_isLocked = true;

        public override GameElementBase.ElementType GetElementType()
        {
            return GameElementBase.ElementType.Balloon;
        }

        public override bool TryKill()
        {
            return !m_isLocked;
        }

        /// <summary>
        /// In GameElementMove, the Down and diagonal searches skip elements that answer false here,
        /// while the Up search needs CanMoveDown, so only Up passes move a balloon.
        /// </summary>
        public override bool CanDropDown()
        {
            return false;
        }

        public override bool CanMoveDown()
        {
            return true;
        }

        public override bool CanSelectable()
        {
            return true;
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            // A missing neighbour allows the swap, and this check runs before GetElementType would
            // be called on it.
            if (other == null)
            {
                return true;
            }

            var type = other.GetElementType();
            return type == GameElementBase.ElementType.Color6 ||
                   type == GameElementBase.ElementType.Super ||
                   type == GameElementBase.ElementType.Stone ||
                   type == ElementType.MultilevelStone ||
                   type == ElementType.Balloon ||
                   type == ElementType.Weight ||
                   type == ElementType.ChipMoves ||
                   type == ElementType.Flower ||
                   type == ElementType.StarBonus;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return false;
        }

        /// <summary>
        /// Only the type is set; m_colour keeps its default.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            var description = new GameObjectsFactory.ElementDescription();
            description.m_type = GameElementBase.ElementType.Balloon;
            return description;
        }
        
        public void Unlock()
        {
            m_isLocked = false;
        }
        
        public override bool CanUseInTeleport()
        {
            return false;
        }

        public override bool CanUseOutTeleport()
        {
            return true;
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
            return false;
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
