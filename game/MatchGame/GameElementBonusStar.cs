/*
 * Models the star bonus element, which starts locked and, unlike the balloon and bear, can be
 * locked again with Lock after Unlock. It falls in the drop-down pass, can enter but not leave a
 * teleport, has no match colour and overrides CanBeShaken to false. Its two swap queries use
 * different type lists for direct swaps and swaps through a bonus.
 */
using DG.Tweening;
using UnityEngine;

namespace MatchGame
{
    public class GameElementBonusStar : GameElementBase
    {
        private bool m_isLocked = true;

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

        /// <summary>
        /// Direct swaps are allowed with these twelve types. Example: a star beside a SandBank
        /// gives true here but false in CanSwapWithViaBonus, while a Box gives false here and true
        /// there.
        /// </summary>
        public override bool CanSwapWith(GameElementBase other)
        {
            var type = other.GetElementType();
            return type == GameElementBase.ElementType.Color6 ||
                   type == GameElementBase.ElementType.StarBonus ||
                   type == GameElementBase.ElementType.CrystalBall ||
                   type == ElementType.Stone ||
                   type == ElementType.MultilevelStone ||
                   type == ElementType.Weight ||
                   type == ElementType.Balloon ||
                   type == ElementType.Super ||
                   type == ElementType.Flower ||
                   type == ElementType.SandBank ||
                   type == ElementType.SecretsBox ||
                   type == ElementType.ChipMoves;
        }

        /// <summary>
        /// Through a bonus only these eight types qualify: CrystalBall, Weight, Balloon, SandBank
        /// and SecretsBox drop out, and Box is added.
        /// </summary>
        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            var type = other.GetElementType();
            return type == GameElementBase.ElementType.Color6 ||
                   type == GameElementBase.ElementType.Stone ||
                   type == ElementType.MultilevelStone ||
                   type == GameElementBase.ElementType.Super ||
                   type == GameElementBase.ElementType.StarBonus ||
                   type == ElementType.ChipMoves ||
                   type == ElementType.Flower ||
                   type == GameElementBase.ElementType.Box;
        }

        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            var description = new GameObjectsFactory.ElementDescription();
            description.m_type = GameElementBase.ElementType.StarBonus;
            return description;
        }

        public override GameElementBase.ElementType GetElementType()
        {
            return GameElementBase.ElementType.StarBonus;
        }

        /// <summary>
        /// Answers the current lock state, so the same star can turn killable and back again as
        /// Unlock and Lock alternate.
        /// </summary>
        public override bool TryKill()
        {
            return !m_isLocked;
        }

        public void Unlock()
        {
            m_isLocked = false;
        }

        public void Lock()
        {
            m_isLocked = true;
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
        
        /// <summary>
        /// Among the element models here, this is the only override of the base default of true.
        /// </summary>
        public override bool CanBeShaken()
        {
            return false;
        }
    }
}
