/*
 * Turns a drag position into a swap target next to a cell, working in the cell's local
 * coordinates. CanSwapCellToPosition accepts a position that has left a square of half-size 38
 * around the cell but stays inside a square of half-size 114. GetCellNearByPosition then picks the
 * neighbour in the straight direction where the position lies.
 */
using UnityEngine;

namespace MatchGame
{
    public static class DetectedSwapController
    {
        public static bool CanSwapCellToPosition(CellView cell, Vector3 position)
        {
            var cellPosition = cell.transform.localPosition;
            // Example: with the cell at (0, 0), the position (50, 0) is outside 38 and inside 114,
            // so the result is true; (120, 0) lies past 114, so it is false.
            return IsPositionOutCell(cellPosition, position)
                   && !IsPositionOutPossibleArea(cellPosition, position);
        }

        private static bool IsPositionOutPossibleArea(Vector3 cellPosition, Vector3 position)
        {
            if (cellPosition.x + 38f + 76f < position.x)
                return true;
            if (cellPosition.x - 38f - 76f > position.x)
                return true;
            if (cellPosition.y + 38f + 76f < position.y)
                return true;
            if (cellPosition.y - 38f - 76f > position.y)
                return true;
            return false;
        }

        private static bool IsPositionOutCell(Vector3 cellPosition, Vector3 position)
        {
            if (cellPosition.x + 38f < position.x)
                return true;
            if (cellPosition.x - 38f > position.x)
                return true;
            if (cellPosition.y + 38f < position.y)
                return true;
            if (cellPosition.y - 38f > position.y)
                return true;
            return false;
        }

        public static CellView GetCellNearByPosition
            (CellView cell, Vector3 position, out SwapElementsController.Direction direction)
        {
            var column = cell.CellModel.m_column;
            var row = cell.CellModel.m_row;
            var cellPosition = cell.transform.localPosition;
            
            // Vertical moves are checked first, and only inside the cell's column band, where the
            // x offset is strictly below 38. For a cell at (100, 200), the position (100, 150) has
            // y under 162, so it gives the cell at row - 1 with direction donw.
            if (position.x < cellPosition.x + 38f
                && position.x > cellPosition.x - 38f)
            {
                if (position.y < cellPosition.y - 38f)
                {
                    direction = SwapElementsController.Direction.donw;
                    return GameControllerBase.GameFieldController.
                        GetCellView(row - 1, column);
                }

                if (position.y > cellPosition.y + 38f)
                {
                    direction = SwapElementsController.Direction.up;
                    return GameControllerBase.GameFieldController.
                        GetCellView(row + 1, column);
                }
            }

            // Horizontal moves need the y offset strictly inside the band, so a diagonal position,
            // or one exactly on a band edge, matches neither test.
            if (position.y < cellPosition.y + 38f
                && position.y > cellPosition.y - 38f)
            {
                if (position.x < cellPosition.x - 38f)
                {
                    direction = SwapElementsController.Direction.left;
                    return GameControllerBase.GameFieldController.
                        GetCellView(row, column - 1);
                }

                if (position.x > cellPosition.x + 38f)
                {
                    direction = SwapElementsController.Direction.right;
                    return GameControllerBase.GameFieldController.
                        GetCellView(row, column + 1);
                }
            }

            // With no straight neighbour found, null is returned; left is assigned because C#
            // requires the out parameter to be set on every path.
            direction = SwapElementsController.Direction.left;
            return null;
        }
    }
}
