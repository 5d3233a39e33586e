/*
 * A coloured flower that grows by grades. It is built from an ElementDescription's colour and
 * grade. UpgradeFlowerPetals raises the grade by one, and GetDescription writes both colour and
 * grade back out. The flower's colour is used for match checks, and it touches others only at
 * ThirdGrade. It can move down, use both teleport directions and destroy the element under it, but
 * it cannot be touched, shuffled or used for possible matches.
 */
using UnityEngine;

namespace MatchGame
{
    public class GameElementFlower : GameElementBase
    {


        /// <summary>
        /// The explicit values 0 to 3 are the integers that UpgradeFlowerPetals adds to.
        /// </summary>
        public enum FLowerGrade
        {
            StartGrade = 0,
            FirstGrade = 1,
            SecondGrade = 2,
            ThirdGrade = 3
        }

        /// <summary>
        /// Only the colour and the flower grade are read from descr; its other fields are ignored.
        /// </summary>
        public GameElementFlower(GameObjectsFactory.ElementDescription descr)
        {
            this.FlowerColor = descr.m_colour;
            this.CurrentGrade = descr.m_flowerLevel;
        }

        public FLowerGrade CurrentGrade { get; private set; }
        public GameElementColor.Color FlowerColor { get; private set; }

        /// <summary>
        /// Adds one to the grade's integer value and casts it back. For example, StartGrade (0)
        /// becomes FirstGrade (1). Three calls from StartGrade reach ThirdGrade (3), where
        /// CanTouchOthers becomes true.
        /// </summary>
        public void UpgradeFlowerPetals()
        {
            int grade = (int)CurrentGrade;
            grade += 1;
            CurrentGrade = (FLowerGrade)grade;
        }

        public override ElementType GetElementType()
        {
            return ElementType.Flower;
        }

        public override bool TryKill()
        {
            return true;
        }
        public override bool CanDropDown()
        {
            return true;
        }
        public override bool CanMoveDown()
        {
            return true;
        }
        public override bool CanSelectable()
        {
            return true;
        }

        /// <summary>
        /// A flower cannot be touched, although a flower at ThirdGrade can touch others.
        /// </summary>
        public override bool CanBeTouched()
        {
            return false;
        }

        /// <summary>
        /// Stores the colour and the current grade, so passing this description back to the
        /// constructor builds a flower with the same colour and grade.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
            desc.m_type = ElementType.Flower;
            desc.m_colour = this.FlowerColor;
            desc.m_flowerLevel = this.CurrentGrade;

            return desc;
        }

        /// <summary>
        /// other must be non-null. This allow-list includes both Empty and SandBank.
        /// </summary>
        public override bool CanSwapWith(GameElementBase other)
        {
            ElementType type = other.GetElementType();
            bool result = (type == ElementType.Color6 ||
                type == ElementType.Super ||
                type == ElementType.Stone ||
                type == ElementType.MultilevelStone ||
                type == ElementType.Balloon ||
                type == ElementType.Weight ||
                type == ElementType.CrystalBall ||
                type == ElementType.Empty ||
                type == ElementType.ChipMoves ||
                type == ElementType.Flower ||
                type == ElementType.SecretsBox ||
                type == ElementType.StarBonus ||
                type == ElementType.SandBank);
            return result;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            ElementType type = other.GetElementType();
            bool result = (type == ElementType.Color6 ||
                type == ElementType.Stone ||
                type == ElementType.MultilevelStone ||
                type == ElementType.Super ||
                type == ElementType.StarBonus ||
                type == ElementType.ChipMoves ||
                type == ElementType.Flower ||
                type == ElementType.Box);
            return result;
        }

        public override bool CanShuffled()
        {
            return false;
        }

        public override bool CanUseInTeleport()
        {
            return true;
        }

        public override bool CanUseOutTeleport()
        {
            return true;
        }

        public override bool CanDestroyElementUnder()
        {
            return true;
        }

        public override bool IsHammerDestroy()
        {
            return true;
        }

        /// <summary>
        /// Match checks use the colour taken from descr.m_colour at construction, and nothing in
        /// this class changes it.
        /// </summary>
        public override GameElementColor.Color GetColorForMatch()
        {
            return this.FlowerColor;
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
            return false;
        }

        /// <summary>
        /// True only at the top grade, ThirdGrade.
        /// </summary>
        public override bool CanTouchOthers()
        {
            return (CurrentGrade == FLowerGrade.ThirdGrade);
        }
    }
}
