/*
 * Handles touches on gift elements. A touch whose color matches one of the gift's colors removes
 * that color, and once no colors remain, all four cells of the gift are killed and emptied. Each
 * touch is processed once per gift, keyed by the touch ID and the gift's top-left cell, and the
 * record of handled touches is cleared when the component is disabled.
 */
namespace MatchGame
{
    using System.Collections.Generic;
    using UnityEngine;

    public class GiftController : MonoBehaviour
    {
        /// <summary>
        /// Keys look like t_id-3_pos-2_4 for touch 3 on a gift whose top-left cell is row 2, column
        /// 4; the list grows until OnDisable.
        /// </summary>
        List<string> _touchIdComplete = new List<string>();

        public void MakeTouch(GameElementGiftView gift, TouchController.TouchParams touchParams)
        {
            var row = gift.GiftModel.Description.m_giftDescription.TopLeftCell.Row;
            var col = gift.GiftModel.Description.m_giftDescription.TopLeftCell.Column;
            var touchId = string.Format("t_id-{0}_pos-{1}_{2}", touchParams.Id, row, col);
            if (_touchIdComplete.Contains(touchId))
            {
                return;
            }
            _touchIdComplete.Add(touchId);

            // The gift is read back from its top-left cell and cast, so that cell must hold a
            // GameElementGiftView or the cast throws.
            var cellForElement = GameControllerBase.GameFieldController.GetCellView(row, col);
            var giftView = (GameElementGiftView) cellForElement.ElementView;

            
            
            // At most one color is removed per touch; the count is checked right after
            // OffGiftItem, so the touch that takes the last color kills the gift.
            foreach ( var colorElement in giftView.GiftModel.Description.m_giftDescription.Colors)
            {
                if (touchParams.Color != colorElement) continue;
                
                giftView.OffGiftItem(touchParams.Color);
                if (giftView.GiftModel.Description.m_giftDescription.Colors.Count==0)
                {
                    KillGift(giftView.GiftModel.Description.m_giftDescription);
                }
                return;
            }
        }

        void KillGift(GameElementGift.GiftDescription giftModel)
        {
            KillGiftCell(giftModel.TopLeftCell.Row, giftModel.TopLeftCell.Column);
            KillGiftCell(giftModel.TopRightCell.Row, giftModel.TopRightCell.Column);
            KillGiftCell(giftModel.BottomLeftCell.Row, giftModel.BottomLeftCell.Column);
            KillGiftCell(giftModel.BottomRightCell.Row, giftModel.BottomRightCell.Column);
        }

        void KillGiftCell(int row, int column)
        {
            var cell = GameControllerBase.GameFieldController.GetCellView(row, column);
            // The element is killed with its row and column, then the cell's reference is cleared.
            cell.ElementView.Kill(new CellView.KillEnemyParams() { Row = row, Column = column });
            cell.ElementView = null;
        }
        
        void OnDisable()
        {
            _touchIdComplete.Clear();
        }

    }
}
