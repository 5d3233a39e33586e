/*
 * Defines the contract every board element model fills: its ElementType and a set of rule queries
 * that movement, swapping, teleport, hammer, shuffle and match code ask the element. Three touch
 * and shake queries default to true and are overridden only where an element differs, as the bonus
 * star does for shaking.
 */
using DG.Tweening;
using UnityEngine;

namespace MatchGame
{
    public abstract class GameElementBase
    {
        /// <summary>
        /// The values have no explicit numbers, so each one's integer is its position. Inserting a
        /// value before the end shifts every later value for anything that stores them as integers.
        /// </summary>
        public enum ElementType
        {
            Empty,
            Color6,
            Stone,
            Super,
            Balloon,
            Weight,
            Lamp,
            StarBonus,
            Box,
            RandomColor,
            Granite,
            Ice,
            Diamond,
            Sand,
            CrystalBall,
            Gun,
            PearlBank,
            Bee,
            Bear,
            RandomColorAndBear,

            ChipMoves,
            MultilevelStone,
            Flower,
            Gift,
            SandBank,
            SecretsBox,
            Crowd,
            RandomElement,
            Generator
        }

        public abstract ElementType GetElementType();
        public abstract bool TryKill();
        public abstract bool CanDropDown();
        public abstract bool CanMoveDown();

        public abstract bool CanSelectable();

        public abstract GameObjectsFactory.ElementDescription GetDescription();

        public abstract bool CanSwapWith(GameElementBase other);
        public abstract bool CanSwapWithViaBonus(GameElementBase other);

        public abstract bool CanShuffled();

        public abstract bool CanUseInTeleport();
        public abstract bool CanUseOutTeleport();

        public abstract bool CanDestroyElementUnder();

        public abstract bool IsHammerDestroy();
        public abstract GameElementColor.Color GetColorForMatch();
        public abstract bool CanFlySunToElement();
        public abstract bool CanStarFallOnThisElement();

        public abstract bool CanBeUsePossibleMatch();

        public virtual bool CanTouchOthers()
        {
            return true;
        }

        public virtual bool CanBeTouched()
        {
            return true;
        }

        public virtual bool CanBeShaken()
        {
            return true;
        }
    }
}
