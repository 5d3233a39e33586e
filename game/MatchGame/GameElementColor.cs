/*
 * A plain coloured piece whose colour is held in the public field m_Color, which callers assign
 * because there is no constructor. GetColorForMatch returns that colour and GetDescription records
 * it. The m_Level field and the static MinLevel/MaxLevel bounds describe a range of six levels.
 * IsHighlighted is a settable flag that nothing in this class reads. Unlike most other elements,
 * this piece can be shuffled and can take a flying sun or a falling star.
 */
using UnityEngine;

namespace MatchGame
{
    public class GameElementColor : GameElementBase
    {

        /// <summary>
        /// None is 0, which is the default for an enum field, so m_Color reads as None until
        /// someone assigns a colour.
        /// </summary>
        public enum Color
        {
            None = 0,
            Blue = 1,
            Green = 2,
            Red= 3,
            Yellow = 4,
            Black = 5,
            White = 6,
        }

        /// <summary>
        /// There are six levels in declared order; MinLevel and MaxLevel return the first and last
        /// of them.
        /// </summary>
        public enum Level
        {
            First,
            Second,
            Third,
            Fourth,
            Fifth,
            Sixth,
        }


        /// <summary>
        /// This field is the only source for both GetColorForMatch and the colour written by
        /// GetDescription.
        /// </summary>
        public Color m_Color;

        /// <summary>
        /// Like any enum field, this starts at First (0). GetDescription does not copy it.
        /// </summary>
        public Level m_Level;
        
        public bool IsHighlighted { get; set; }

        public static Level MinLevel { get { return Level.First;} }
        public static Level MaxLevel { get { return Level.Sixth; } }

        public override ElementType GetElementType()
        {
            return ElementType.Color6;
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
            return false;
        }
        public override bool CanSelectable()
        {
            return true;
        }

        /// <summary>
        /// other must be non-null, because GetElementType is called on it directly. Empty is in
        /// this allow-list, so the piece can swap into an element of type Empty.
        /// </summary>
        public override bool CanSwapWith(GameElementBase other)
        {
            ElementType type = other.GetElementType();
            bool result = (type == ElementType.Color6 ||
                type == ElementType.Super ||
                type == ElementType.Stone ||
                type == ElementType.MultilevelStone ||
                type == ElementType.Balloon||
                type == ElementType.Weight||
                type == ElementType.CrystalBall||
                type == ElementType.SandBank||
                type == ElementType.Empty||
                type == ElementType.ChipMoves||
                type == ElementType.Flower||
                type == ElementType.SecretsBox ||
                type == ElementType.StarBonus);
            return result;
        }

        /// <summary>
        /// Allows the same eight types as the bonus-swap lists of the stone and the flower,
        /// including Box, which the plain swap list leaves out.
        /// </summary>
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

        /// <summary>
        /// Records only the type and m_Color. m_Level and IsHighlighted are not kept in the
        /// description.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            GameObjectsFactory.ElementDescription desc = new GameObjectsFactory.ElementDescription();
            desc.m_type = ElementType.Color6;
            desc.m_colour = this.m_Color;

            return desc;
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
            return true;
        }
        
        public override bool CanDestroyElementUnder()
        {
            return false;
        }

        public override bool IsHammerDestroy()
        {
            return true;
        }

        /// <summary>
        /// Returns m_Color as it stands, so a piece whose colour was never assigned reports None.
        /// </summary>
        public override GameElementColor.Color GetColorForMatch()
        {
            return this.m_Color;
        }

        public override bool CanFlySunToElement()
        {
            return true;
        }

        public override bool CanStarFallOnThisElement()
        {
            return true;
        }

        public override bool CanBeUsePossibleMatch()
        {
            return true;
        }
    }
}
