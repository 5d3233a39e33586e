/*
 * Builds the decorative frame around a set of board cells from prefab pieces, for four kinds of
 * area: the game field, tutorial cells, sand and transporter cells. CreateBorders walks a fixed
 * grid and asks GetCell whether each position's eight neighbours belong to the area. It calls
 * CreateBorder for every corner or straight piece the pattern demands. CreateBorder instantiates
 * the prefab from that kind's CornersSet under that kind's parent in UiController, places it at
 * the cell position and records it in the kind's list, which ClearBorders later destroys. Tutorial
 * frames need their cells registered through AddTutorialCell first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MatchGame;
using UnityEngine.Serialization;

namespace MatchGame
{
    public class BordersController : MonoBehaviour
    {
        /// <summary>
        /// One prefab per BorderType value, assigned in the inspector; CreateBorder instantiates
        /// whichever field matches the requested piece, so each kind of area can use its own art.
        /// </summary>
        [Serializable]
        public class CornersSet
        {
            [Header("Borders")]
            [Header ("Inner corner borders")]
            [Tooltip("Inner border")]
            public GameObject m_LeftTopInnerCornerBorder;
            [Tooltip("Inner border")]
            public GameObject m_RightTopInnerCornerBorder;
            [Tooltip("Inner border")]
            public GameObject m_RightBottomInnerCornerBorder;
            [Tooltip("Inner border")]
            public GameObject m_LeftBottomInnerCornerBorder;
            
            [Header ("Outer corner borders")]
            [Tooltip("Outer border")]
            public GameObject m_LeftTopOuterCornerBorder;
            [Tooltip("Outer border")]
            public GameObject m_RightTopOuterCornerBorder;
            [Tooltip("Outer border")]
            public GameObject m_RightBottomOuterCornerBorder;
            [Tooltip("Outer border")]
            public GameObject m_LeftBottomOuterCornerBorder;
            
            [Header ("Straight borders")]
            [Tooltip("Straight border")]
            public GameObject m_TopStraightPartLeftBorder;
            [Tooltip("Straight border")]
            public GameObject m_TopStraightPartRightBorder;
            [Tooltip("Straight border")]
            public GameObject m_RightStraightPartTopBorder;
            [Tooltip("Straight border")]
            public GameObject m_RightStraightPartBottomBorder;
            [Tooltip("Straight border")]
            public GameObject m_BottomStraightPartRightBorder;
            [Tooltip("Straight border")]
            public GameObject m_BottomStraightPartLeftBorder;
            [Tooltip("Straight border")]
            public GameObject m_LeftStraightPartBottomBorder;
            [Tooltip("Straight border")]
            public GameObject m_LeftStraightPartTopBorder;
        }
        /// <summary>
        /// Inner corners go into hole positions that touch the area on two sides; outer corners and
        /// the eight straight halves go into area cells whose neighbours are missing.
        /// </summary>
        private enum BorderType
        {
            InnerLeftTop,
            InnerRightTop,
            InnerRightBottom,
            InnerLeftBottom,
            
            OuterLeftTop,
            OuterRightTop,
            OuterRightBottom,
            OuterLeftBottom,
            
            TopPartLeft,
            TopPartRight,
            RightPartTop,
            RightPartBottom,
            BottomPartRight,
            BottomPartLeft,
            LeftPartBottom,
            LeftPartTop
        }

        /// <summary>
        /// Selects which area is framed, and with it the neighbour test in GetCell, the prefab set,
        /// the parent transform and the list that tracks the created objects.
        /// </summary>
        public enum CellType
        {
            GameCell,
            TutorialCell,
            Sand,
            Transporter,
        }

        /// <summary>
        /// Four prefab sets, one per CellType; GetCornersSet picks among them and falls back to the
        /// tutorial set.
        /// </summary>
        [Tooltip("Игровой набор уголков")]
        public CornersSet m_gameCornersSet;
        [Tooltip("Набор  уголков для тутора")]
        public CornersSet m_tutorialCornersSet;
        [Tooltip("Набор  уголков для песка")]
        public CornersSet m_sandCornersSet;
        [Tooltip("Набор  уголков для водицы")]
        public CornersSet m_transporterCornersSet;

        /// <summary>
        /// Each border created for a kind is kept in that kind's list so that ClearBorders can
        /// destroy exactly those objects.
        /// </summary>
        private List<GameObject> m_gameBorders = new List<GameObject>();
        private List<GameObject> m_tutorialBorders = new List<GameObject>();
        private List<GameObject> m_sandBorders = new List<GameObject>();
        private List<GameObject> m_transporterBorders = new List<GameObject>();
        /// <summary>
        /// Positions registered through AddTutorialCell; when framing tutorial cells, GetCell
        /// treats any position missing from this list as a hole.
        /// </summary>
        private List<CellDescription> m_tutorialCells = new List<CellDescription>();

        /// <summary>
        /// Neighbour information returned by GetCell: the position, the kind asked for, and whether
        /// the position counts as a hole for that kind.
        /// </summary>
        private struct CellDescription
        {
            public int m_row;
            public int m_col;
            public bool m_hole;
            public CellType m_type;
        }

        // Рисует границы вокруг клеток.
        public void CreateBorders(CellType bordersType = CellType.GameCell)
        {
            // Scans rows 0 to 8 and columns 0 to 11; positions outside that range are only read as
            // neighbours. Earlier borders are not removed here, so a second call without
            // ClearBorders adds a second set of objects.
            var columns = 12;

            for (int row = 0; row < 9; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    // Neighbours are named by direction: row + 1 is taken as right, col + 1 as
                    // top, row - 1 as left and col - 1 as down, with the diagonals built the same
                    // way. The variable cell holds the right-hand neighbour, not the current
                    // position.
                    var cell = GetCell(row + 1, col, bordersType);

                    var isNeighbourExistsRight = !cell.m_hole;
                    // Each flag below is true when GetCell reports that position as part of the
                    // area, so positions off the field or rejected by the kind's test read as
                    // missing.
                    var neighborHoleUpRight = GetCell(row + 1, col + 1, bordersType);
                    var isNeighbourExistsTopRight = !neighborHoleUpRight.m_hole;

                    var neighborHoleUp = GetCell(row, col + 1, bordersType);
                    var isNeighbourExistsTop = !neighborHoleUp.m_hole;

                    var neighborHoleUpLeft = GetCell(row - 1, col + 1, bordersType);
                    var isNeighbourExistsTopLeft = !neighborHoleUpLeft.m_hole;

                    var neighborHoleLeft = GetCell(row - 1, col, bordersType);
                    var isNeighbourExistsLeft = !neighborHoleLeft.m_hole;

                    var neighborHoleLeftDown = GetCell(row - 1, col - 1, bordersType);
                    var isNeighbourExistsLeftDown = !neighborHoleLeftDown.m_hole;

                    var neighbourUnderCell = GetCell(row, col - 1, bordersType);
                    var isNeighbourExistsDown = !neighbourUnderCell.m_hole;

                    var neighborHoleDownRight = GetCell(row + 1, col - 1, bordersType);
                    var isNeighbourExistsDownRight = !neighborHoleDownRight.m_hole;

                    // Hole positions get an inner corner for each pair of adjacent sides whose
                    // neighbours both exist. For example, a hole with area cells at row + 1
                    // (right) and col + 1 (top) gets InnerRightTop; a hole surrounded on all four
                    // sides gets all four inner corners.
                    if (GetCell(row, col, bordersType).m_hole)
                    {
                        if (isNeighbourExistsDown && isNeighbourExistsRight)
                            CreateBorder(BorderType.InnerLeftTop, row, col, bordersType);
                        if (isNeighbourExistsRight && isNeighbourExistsTop)
                            CreateBorder(BorderType.InnerRightTop, row, col, bordersType);
                        if (isNeighbourExistsTop && isNeighbourExistsLeft)
                            CreateBorder(BorderType.InnerRightBottom, row, col, bordersType);
                        if (isNeighbourExistsLeft && isNeighbourExistsDown)
                            CreateBorder(BorderType.InnerLeftBottom, row, col, bordersType);
                    }
                    else
                    {
                        // An outer corner needs both sides and the diagonal between them to be
                        // missing. A lone cell whose eight neighbours are all missing therefore
                        // gets all four outer corners and no straight pieces.
                        if (!isNeighbourExistsDown && !isNeighbourExistsDownRight && !isNeighbourExistsRight)
                            CreateBorder(BorderType.OuterLeftTop, row, col, bordersType);
                        if (!isNeighbourExistsRight && !isNeighbourExistsTopRight && !isNeighbourExistsTop)
                            CreateBorder(BorderType.OuterRightTop, row, col, bordersType);
                        if (!isNeighbourExistsTop && !isNeighbourExistsTopLeft && !isNeighbourExistsLeft)
                            CreateBorder(BorderType.OuterRightBottom, row, col, bordersType);
                        if (!isNeighbourExistsLeft && !isNeighbourExistsLeftDown && !isNeighbourExistsDown)
                            CreateBorder(BorderType.OuterLeftBottom, row, col, bordersType);

                        // A straight half is drawn along a missing side when the diagonal beyond
                        // it is also missing but the adjacent side is present. For example, with
                        // right and down-right missing and down present, the cell gets
                        // TopPartLeft. Each missing side is thus covered by two halves, and each
                        // half becomes either a straight piece or part of an outer corner,
                        // depending on that end.
                        if (!isNeighbourExistsRight && !isNeighbourExistsDownRight && isNeighbourExistsDown)
                            CreateBorder(BorderType.TopPartLeft, row, col, bordersType);
                        if (!isNeighbourExistsRight && !isNeighbourExistsTopRight && isNeighbourExistsTop)
                            CreateBorder(BorderType.TopPartRight, row, col, bordersType);

                        if (!isNeighbourExistsTop && !isNeighbourExistsTopRight && isNeighbourExistsRight)
                            CreateBorder(BorderType.RightPartTop, row, col, bordersType);
                        if (!isNeighbourExistsTop && !isNeighbourExistsTopLeft && isNeighbourExistsLeft)
                            CreateBorder(BorderType.RightPartBottom, row, col, bordersType);

                        if (!isNeighbourExistsLeft && !isNeighbourExistsTopLeft && isNeighbourExistsTop)
                            CreateBorder(BorderType.BottomPartRight, row, col, bordersType);
                        if (!isNeighbourExistsLeft && !isNeighbourExistsLeftDown && isNeighbourExistsDown)
                            CreateBorder(BorderType.BottomPartLeft, row, col, bordersType);
                        if (!isNeighbourExistsDown && !isNeighbourExistsLeftDown && isNeighbourExistsLeft)
                            CreateBorder(BorderType.LeftPartBottom, row, col, bordersType);

                        if (!isNeighbourExistsDown && !isNeighbourExistsDownRight && isNeighbourExistsRight)
                            CreateBorder(BorderType.LeftPartTop, row, col, bordersType);
                    }
                }
            }
        }

        /// <summary>
        /// Places one border piece for the cell at row y and column x of the requested kind.
        /// </summary>
        private void CreateBorder(BorderType borderType,int y,int x, CellType cellType)
        {
            GameObject border = null;
            var cornersSet = GetCornersSet(cellType);
            // Overwritten by the switch below for every defined kind; any other value throws
            // before anything is instantiated.
            Transform parent = UiController.Instance.m_BordersView.transform;

            switch (cellType)
            {
                case CellType.GameCell:
                    parent = UiController.Instance.m_BordersView.transform;
                    break;
                case CellType.TutorialCell:
                    parent = UiController.Instance.m_TutorialBordersView.transform;
                    break;
                case CellType.Sand:
                    parent = UiController.Instance.m_sandBorders.transform;
                    break;
                case CellType.Transporter:
                    parent = UiController.Instance.m_transporterBorders.transform;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("cellType", cellType, null);
            }
            
            // Every BorderType value has a case, each reading the matching prefab field of the
            // chosen CornersSet.
            switch (borderType)
            {
                case BorderType.InnerLeftTop:
                    border = Instantiate(cornersSet.m_LeftTopInnerCornerBorder, parent);
                    break;
                case BorderType.InnerRightTop:
                    border = Instantiate(cornersSet.m_RightTopInnerCornerBorder, parent);
                    break;
                case BorderType.InnerRightBottom:
                    border = Instantiate(cornersSet.m_RightBottomInnerCornerBorder, parent);
                    break;
                case BorderType.InnerLeftBottom:
                    border = Instantiate(cornersSet.m_LeftBottomInnerCornerBorder, parent);
                    break;   

                case BorderType.OuterLeftTop:
                    border = Instantiate(cornersSet.m_LeftTopOuterCornerBorder, parent);
                    break;
                case BorderType.OuterRightTop:
                    border = Instantiate(cornersSet.m_RightTopOuterCornerBorder, parent);
                    break;
                case BorderType.OuterRightBottom:
                    border = Instantiate(cornersSet.m_RightBottomOuterCornerBorder, parent);
                    break;
                case BorderType.OuterLeftBottom:
                    border = Instantiate(cornersSet.m_LeftBottomOuterCornerBorder, parent);
                    break;
                
                case BorderType.TopPartLeft:
                    border = Instantiate(cornersSet.m_TopStraightPartLeftBorder, parent);
                    break;
                case BorderType.TopPartRight:
                    border = Instantiate(cornersSet.m_TopStraightPartRightBorder, parent);
                    break;
                case BorderType.RightPartTop:
                    border = Instantiate(cornersSet.m_RightStraightPartTopBorder, parent);
                    break;
                case BorderType.RightPartBottom:
                    border = Instantiate(cornersSet.m_RightStraightPartBottomBorder, parent);
                    break;
                case BorderType.BottomPartRight:
                    border = Instantiate(cornersSet.m_BottomStraightPartRightBorder, parent);
                    break;
                case BorderType.BottomPartLeft:
                    border = Instantiate(cornersSet.m_BottomStraightPartLeftBorder, parent);
                    break;
                case BorderType.LeftPartBottom:
                    border = Instantiate(cornersSet.m_LeftStraightPartBottomBorder, parent);
                    break;
                case BorderType.LeftPartTop:
                    border = Instantiate(cornersSet.m_LeftStraightPartTopBorder, parent);
                    break;
            }
            // Scale is reset to one after parenting, and the local position is the point the
            // factory computes for row y and column x.
            border.transform.localScale = Vector3.one;
            border.transform.localPosition =GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(y,x);
            
            // Recording the piece in its kind's list is what lets ClearBorders remove it later.
            if (cellType == CellType.GameCell)
            {
                m_gameBorders.Add(border);
                
            } else if (cellType == CellType.TutorialCell)
            {
                m_tutorialBorders.Add(border);
                
            } else if (cellType == CellType.Sand)
            {
                m_sandBorders.Add(border);
                
            } else if (cellType == CellType.Transporter)
            {
                m_transporterBorders.Add(border);
            }
        }

        /// <summary>
        /// Destroys the tracked objects of one kind and empties its list, leaving the other kinds
        /// untouched.
        /// </summary>
        public void ClearBorders(CellType cellType = CellType.GameCell)
        {
            if (cellType == CellType.GameCell)
            {
                // With no game borders there is nothing to destroy.
                if (m_gameBorders.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < m_gameBorders.Count; i++)
                {
                    Destroy(m_gameBorders[i]);
                }
                m_gameBorders.Clear();    
            } 
            else if (cellType == CellType.TutorialCell)
            {
                // This early return also skips clearing m_tutorialCells, so registered tutorial
                // cells stay until a clear finds at least one tutorial border.
                if (m_tutorialBorders.Count == 0)
                {
                    return;
                }

                for (int i = 0; i < m_tutorialBorders.Count; i++)
                {
                    Destroy(m_tutorialBorders[i]);
                }
                m_tutorialBorders.Clear();
                // Clearing tutorial borders also forgets the registered cells, so AddTutorialCell
                // must be called again before the next tutorial frame.
                m_tutorialCells.Clear();
            }
            else if (cellType == CellType.Sand)
            {
                // Sand and transporter lists have no emptiness check; an empty list simply loops
                // zero times.
                foreach (var border in m_sandBorders)
                {
                    Destroy(border);
                }
                
                m_sandBorders.Clear();
            }
            else if (cellType == CellType.Transporter)
            {
                foreach (var border in m_transporterBorders)
                {
                    Destroy(border);
                }
                
                m_transporterBorders.Clear();
            }
        }

        /// <summary>
        /// TutorialCell and any value not listed here fall through to the tutorial set.
        /// </summary>
        private CornersSet GetCornersSet(CellType cellType)
        {
            if (cellType == CellType.GameCell)
            {
                return m_gameCornersSet;
            }
            if (cellType == CellType.Sand)
            {
                return m_sandCornersSet;
            }
            if (cellType == CellType.Transporter)
            {
                return m_transporterCornersSet;
            }

            return m_tutorialCornersSet;
        }
        
        /// <summary>
        /// Starts from a hole at the given position and marks it as part of the area only when the
        /// kind's test passes. Any position the test rejects, including one with no cell view,
        /// therefore counts as missing.
        /// </summary>
        private CellDescription GetCell(int row, int col, CellType cellType)
        {
            CellDescription foundCell;
            foundCell.m_col = col;
            foundCell.m_row = row;
            foundCell.m_type = cellType;
            foundCell.m_hole = true;

            if (cellType == CellType.GameCell)
            {
                // For the game field, a position is present when a cell view exists and its model
                // is not a hole.
                var cellView = GameControllerBase.GameFieldController.GetCellView(row, col);
                if (cellView == null)
                {
                    foundCell.m_hole = true;
                }
                else
                {
                    foundCell.m_hole = cellView.CellModel.IsHole();
                }
            } else if (cellType == CellType.TutorialCell)
            {
                // Linear search over the registered tutorial cells; the first match is returned
                // with the hole flag recorded at registration.
                foreach (var cell in m_tutorialCells)
                {
                    if(cell.m_col == col && cell.m_row == row)
                    {
                        foundCell = cell;
                        break;
                    }
                }
            }
            else if (cellType == CellType.Sand)
            {
                var cellView = GameControllerBase.GameFieldController.GetCellView(row, col);

                // A sand position counts only while the cell's element view is sand; row and
                // column are then taken from the cell model.
                if (cellView != null && cellView.ElementView is GameElementSandView)
                {
                    foundCell = new CellDescription
                    {
                        m_col = cellView.CellModel.m_column,
                        m_row = cellView.CellModel.m_row,
                        m_type = CellType.Sand,
                        m_hole = false
                    };
                }
            }
            else if (cellType == CellType.Transporter)
            {
                var cellView = GameControllerBase.GameFieldController.GetCellView(row, col);

                // A transporter position counts when the transporter controller reports a
                // transporter in that cell.
                if (cellView != null && GameControllerBase.TransporterController.IsTransporterInCell(cellView))
                {
                    foundCell = new CellDescription()
                    {
                        m_col = col,
                        m_row = row,
                        m_type = CellType.Transporter,
                        m_hole = false
                    };
                }
            }

            return foundCell;
        }
       

        /// <summary>
        /// Records a cell for tutorial framing and ignores null. The same cell added twice is
        /// stored twice, and GetCell uses the first entry.
        /// </summary>
        public void AddTutorialCell(CellView cell)
        {
            if (cell == null)
                return;
            CellDescription newCell;
            newCell.m_col = cell.CellModel.m_column;
            newCell.m_row = cell.CellModel.m_row;
            newCell.m_type = CellType.TutorialCell;
            newCell.m_hole = cell.CellModel.IsHole();
            m_tutorialCells.Add(newCell);
        }
    }
}
