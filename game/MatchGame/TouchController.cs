/*
 * Collects pending touches for the cells around given source cells and applies them later in one
 * batch. A creation call finds the orthogonal neighbours that a source element may touch and gives
 * them all one fresh Id. Each neighbour is queued with its row, column, touch type and the
 * source's match colour. StartWaitTouches then delivers the queued parameters to each cell's
 * ElementView, super elements last, and empties the queue. Because queuing and starting are
 * separate, touches from several sources can be queued before one start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    public class TouchController : MonoBehaviour
    {
        public enum TouchType
        {
            // Четвертый цвет
            TouchByColor6,
            // Маленькая звездочка
            TouchBySmallStar,
            // Большая звезда
            TouchBySuperStar,
            // Бомба (бонус)
            TouchByBombBonus
        }

        /// <summary>
        /// Pairs a queued cell with the parameters it will receive in Touch.
        /// </summary>
        public struct TouchCell
        {
            public CellView Cell;
            public TouchController.TouchParams Param;
        }

        /// <summary>
        /// Row and Column are copied when the touch is queued, so they record the cell's position
        /// at that moment.
        /// </summary>
        public struct TouchParams
        {
            public int Id;
            public int Row;
            public int Column;
            public TouchController.TouchType Type;
            public GameElementColor.Color Color;
        }

        // Ячейки, у которых есть очередь на тач по какой-то причине
        private List<TouchController.TouchCell> WaitTouchCells { get; set; }

        // Фиксированное поле начиная с которого возрастает уникальный Id тача
        // По нему будем определять, что такая-то ячейка уже учавствует в матче в более ранних тачах
        private static int _touchId;

        /// <summary>
        /// Each read advances the shared static counter: the first batch gets 1, the next gets 2,
        /// and the count carries on across instances.
        /// </summary>
        private static int GetTouchId
        {
            get
            {
                _touchId++;
                return _touchId;
            }
        }

        /// <summary>
        /// Комплект тачей вокруг ячейек
        /// </summary>
        private List<CellView> CreateContourAroundCells(CellView[] cells)
        {
            // Neighbours of all sources are joined without removing repeats, so a cell next to two
            // sources is listed twice and later queued twice with the same Id. Sources that cannot
            // touch add nothing.
            List<CellView> result = new List<CellView>();

            foreach (var cell in cells)
            {
                var resultByCell = CreateContourAroundCell(cell);
                if(resultByCell == null)
                    continue;
                result.AddRange(resultByCell);
            }
            return result;
        }

        /// <summary>
        /// Комплект тачей вокруг ячейки
        /// </summary>
        private List<CellView> CreateContourAroundCell(CellView cell)
        {
            // The source must hold an element, must not be a hole or under a blocker, and its
            // element must allow touching others; otherwise null is returned rather than an empty
            // list.
            if (cell == null)
                return null;
            if (cell.IsCellEmpty)
                return null;
            if (cell.CellModel.IsHole())
                return null;
            if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                return null;
            if (!cell.ElementView.ElementModel.CanTouchOthers())
                return null;
            
            // The four orthogonal neighbours; the null checks below filter them, which covers any
            // null that GetCellView returns.
            var nearCells = new List<CellView>()
            {
                GameControllerBase.GameFieldController.GetCellView(cell.CellModel.m_row + 1, cell.CellModel.m_column),
                GameControllerBase.GameFieldController.GetCellView(cell.CellModel.m_row - 1, cell.CellModel.m_column),
                GameControllerBase.GameFieldController.GetCellView(cell.CellModel.m_row, cell.CellModel.m_column - 1),
                GameControllerBase.GameFieldController.GetCellView(cell.CellModel.m_row, cell.CellModel.m_column + 1)
            };

            List<CellView> elements = new List<CellView>(4);
            foreach (var nearCell in nearCells)
            {
                if (nearCell == null)
                    continue;
                if (nearCell.IsCellEmpty)
                    continue;
                if(nearCell.CellModel.IsHole())
                    continue;
                if (!nearCell.ElementView.ElementModel.CanBeTouched())
                    continue;
                if (nearCell.Equals(cell))
                    continue;
                elements.Add(nearCell);
            }
            return elements;
        }

        /// <summary>
        /// Создать коллекцию тачей в ячейках
        /// </summary>
        public void CreateWaitTouchesAroundCells(CellView[] cells, TouchController.TouchType type)
        {
            if (cells == null || cells.Length < 1) return;

            // The match colour of the first source with an element view is used for the whole
            // batch; when it is None, nothing is queued.
            var color = GameElementColor.Color.None;

            foreach (var cell in cells)
            {
                if (cell == null || cell.ElementView == null) continue;
                color = cell.ElementView.ElementModel.GetColorForMatch();
                break;
            }
            if(color == GameElementColor.Color.None)
                return;

            var contours = GameControllerBase.TouchController.CreateContourAroundCells(cells);
            // One Id for the whole call, shared by every touch it queues.
            var touchId = GetTouchId;
            foreach (var contour in contours)
            {
                MakeWaitTouchForCell(contour, touchId, type, color);
            }
        }

        /// <summary>
        /// Создать коллекцию тачей в ячейках, исключая ячейки из исключающего списка
        /// могут возникнуть проблемы с исключением ячеек по цвету, т.к. для исключающих ячеек цвет проверится еще раз и транзиты будут равны null
        /// </summary>
        public void CreateWaitTouchesAroundCells(CellView cell, TouchController.TouchType type, List<CellView> excludeList = null)
        {
            if (cell == null || cell.ElementView == null) return;

            var color = cell.ElementView.ElementModel.GetColorForMatch();
            if (color == GameElementColor.Color.None) return;

            var contours = CreateContourAroundCell(cell);
            if (contours == null) return;
            
            var touchId = GetTouchId;
            foreach (var contour in contours)
            {
                // Excluded neighbours are skipped before queuing; the Id was already taken once
                // above, so skipping does not change it.
                if (excludeList != null && excludeList.Contains(contour)) continue;
                MakeWaitTouchForCell(contour, touchId, type, color);
            }
        }

        /// <summary>
        /// Создание очереди тача для ячейки
        /// </summary>
        private void MakeWaitTouchForCell(CellView touchCell, int touchId, TouchController.TouchType touchType, GameElementColor.Color color)
        {
            // Empty cells, holes and blocked cells are checked again at queue time; the list
            // itself is created on first use.
            if (touchCell == null || touchCell.IsCellEmpty || touchCell.CellModel.IsHole()) return;
            if (GameControllerBase.BlockerController.IsCellUnderBlocker(touchCell)) return;
            if (WaitTouchCells == null)
                WaitTouchCells = new List<TouchController.TouchCell>();

            var touchParams = new TouchController.TouchParams
            {
                Id = touchId,
                Column = touchCell.CellModel.m_column,
                Row = touchCell.CellModel.m_row,
                Type = touchType,
                Color = color
            };
            WaitTouchCells.Add(new TouchController.TouchCell()
                {Cell = touchCell, Param = touchParams});
        }

        /// <summary>
        /// Запустить очередь тачей
        /// </summary>
        public void StartWaitTouches()
        {
            if(WaitTouchCells == null || WaitTouchCells.Count == 0) return;

            // супер ячейки тачаются отдельно
            var superCells = new List<TouchController.TouchCell>();

            foreach (var touchCell in this.WaitTouchCells)
            {
                // Super element views are held back and touched after all other cells in the
                // queue.
                if (touchCell.Cell.ElementView as SuperElementBaseView != null)
                {
                    superCells.Add(touchCell);
                    continue;
                }
                if (touchCell.Cell == null || touchCell.Cell.ElementView == null) continue;
                touchCell.Cell.ElementView.Touch(touchCell.Param);
            }

            foreach (var touchCell in superCells)
            {
                if (touchCell.Cell == null || touchCell.Cell.ElementView == null) continue;
                touchCell.Cell.ElementView.Touch(touchCell.Param);
            }

            // The queue is emptied only after both passes, and the deleted super cell list in
            // SuperElementBaseView is reset for the next batch.
            WaitTouchCells.Clear();
            SuperElementBaseView.ClearDeletedSuperCellsList();
        }
    }
}
