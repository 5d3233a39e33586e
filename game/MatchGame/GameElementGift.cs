/*
 * A gift laid over a rectangle of board cells, given in a GiftDescription by four corner cells and
 * a list of colours. Each element keeps the whole ElementDescription. IsMainCell compares the
 * element's own m_Row/m_Column with the top-left corner to pick one main cell. DeleteColor removes
 * a colour from the description's list, and GetDescription returns the stored description with
 * whatever colours remain. Every capability override returns false, so the gift never moves,
 * swaps, is selected, is killed by TryKill or is destroyed by the hammer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class GameElementGift : GameElementBase {

        /// <summary>
        /// The row and column of one corner of the gift's rectangle.
        /// </summary>
        [Serializable]
        public struct GiftCellDescription
        {
            [SerializeField]
            public int Row;
            [SerializeField]
            public int Column;
        }

        /// <summary>
        /// Holds the gift's colours and its four corners. Only TopLeftCell is read in this class,
        /// by IsMainCell.
        /// </summary>
        [Serializable]
        public struct GiftDescription
        {
            [SerializeField]
            public List<GameElementColor.Color> Colors;
            [SerializeField]
            public GiftCellDescription TopLeftCell;
            public GiftCellDescription TopRightCell;
            public GiftCellDescription BottomRightCell;
            public GiftCellDescription BottomLeftCell;
        }



        /// <summary>
        /// The description is kept as given. Its m_Row and m_Column give this element's own cell,
        /// and m_giftDescription gives the whole gift.
        /// </summary>
        public GameElementGift(GameObjectsFactory.ElementDescription descr)
        {
            this.Description = descr;
        }

        /// <summary>
        /// True when this element sits at the top-left corner. For example, if TopLeftCell is
        /// (2,3), an element with m_Row 2 and m_Column 3 is the main cell, while one at (2,4) is
        /// not.
        /// </summary>
        public bool IsMainCell
        {
            get
            {
                return (this.Description.m_giftDescription.TopLeftCell.Row == Description.m_Row &&
                    this.Description.m_giftDescription.TopLeftCell.Column == Description.m_Column);
            }
        }

        public GameObjectsFactory.ElementDescription Description { get; private set; }


        /// <summary>
        /// List.Remove deletes only the first matching entry, and does nothing when the colour is
        /// absent. Colors must be non-null. The removal changes the list object itself, so later
        /// calls to GetDescription show the shorter list.
        /// </summary>
        public void DeleteColor(GameElementColor.Color touchParamsMColor)
        {
            this.Description.m_giftDescription.Colors.Remove(touchParamsMColor);
        }

        public override ElementType GetElementType()
        {
            return ElementType.Gift;
        }

        /// <summary>
        /// Both TryKill and IsHammerDestroy return false for the gift.
        /// </summary>
        public override bool TryKill()
        {
            return false;
        }
        public override bool CanDropDown()
        {
            return false;
        }
        public override bool CanMoveDown()
        {
            return false;
        }
        public override bool CanSelectable()
        {
            return false;
        }

        /// <summary>
        /// Returns the stored description, including any colours already removed by DeleteColor.
        /// </summary>
        public override GameObjectsFactory.ElementDescription GetDescription()
        {
            return Description;
        }

        public override bool CanSwapWith(GameElementBase other)
        {
            return false;
        }

        public override bool CanSwapWithViaBonus(GameElementBase other)
        {
            return false;
        }

        public override bool CanShuffled()
        {
            return false;
        }

        public override bool CanUseInTeleport()
        {
            return false;
        }

        public override bool CanUseOutTeleport()
        {
            return false;
        }

        public override bool CanDestroyElementUnder()
        {
            return false;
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
            return false;
        }
    }
}
