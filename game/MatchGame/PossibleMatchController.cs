/*
 * Decides whether the board still has a move, and finds the best pattern move for a hint.
 * HasPossibleMatches first tries cheap special cases: an unblocked super element, or a bonus star
 * next to a swappable Color6 or star cell. If none applies, it falls back to GetPossibleMatch.
 * That scan treats every cell as a center and counts the match colours of its four neighbours into
 * _saveColor. It turns those counts into a layout key, then asks Matcher, for each neighbour used
 * as the new center at the center's coordinates, whether a pattern forms. The highest priority
 * wins, and the _nextCell memo persists between calls until a scan finds a match.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    public class PossibleMatchController : MonoBehaviour
    {
        /// <summary>
        /// Layouts of a center's neighbour colours, as chosen by GetColorKey.
        /// </summary>
        private enum colorOptions
        {
            None,

            TwoCellColor,

            ThreeCellColor,

            BestColors
        }

        /// <summary>
        /// Per-scan memo keyed by the neighbour colour layout. Once a center with a given layout
        /// yields a match, later centers with the same layout are skipped. BestColors is never
        /// marked this way.
        /// </summary>
        private readonly Dictionary<colorOptions, bool> _nextCell = new Dictionary<colorOptions, bool>();

        /// <summary>
        /// Count of each match colour among the four neighbours of the center being examined; it is
        /// cleared before and after each center so counts never carry over between cells.
        /// </summary>
        private readonly Dictionary<GameElementColor.Color, int> _saveColor = new Dictionary<GameElementColor.Color, int>();

        /// <summary>
        /// Seeds the memo once. None starts as true, so centers whose layout is None (no coloured
        /// neighbours, four distinct colours, or a single neighbour) are always skipped by the
        /// pattern scan; the other keys start false. Existing entries are left alone, so marks set
        /// during a scan survive into later calls until ClearDictionaryValue empties the memo.
        /// </summary>
        private void InitDictionary()
        {
            if (_nextCell.Count > 0)
            {
                return;
            }

            _nextCell.Add(colorOptions.TwoCellColor, false);
            _nextCell.Add(colorOptions.ThreeCellColor, false);
            _nextCell.Add(colorOptions.None, true);
            _nextCell.Add(colorOptions.BestColors, false);
        }

        /// <summary>
        /// Empties the memo so the next InitDictionary reseeds it; without this, a layout marked in
        /// one scan would stay skipped in later scans.
        /// </summary>
        private void ClearDictionaryValue()
        {
            _nextCell.Clear();
        }

        #region External logic
        
        /// <summary>
        /// Returns true as soon as a special case proves a move exists, scanning row by row; only
        /// when none applies does it run the full pattern scan.
        /// </summary>
        public bool HasPossibleMatches()
        {
            InitDictionary();
            
            int rows = 0;
            int cols = 0;

            GameFieldController fieldController = GameControllerBase.GameFieldController;
            fieldController.GetLevelDimensions(ref rows, ref cols);

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    CellView currentCell = fieldController.GetCellView(row, col);

                    // An unblocked super element counts as a move on its own, without looking at
                    // neighbours.
                    if (Common.IsSuperInCell(currentCell))
                    {
                        if (!GameControllerBase.BlockerController.IsCellUnderBlocker(currentCell))
                        {
                            return true;
                        }
                    }

                    if (!Common.IsBonusStarInCell(currentCell))
                    {
                        continue;
                    }

                    if (GameControllerBase.BlockerController.IsCellUnderBlocker(currentCell))
                    {
                        continue;
                    }

                    if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(currentCell))
                    {
                        continue;
                    }

                    // Tries the four orthogonal neighbours; the first one that passes
                    // CanSwapSuperStartWithCell ends the search.
                    if (CanSwapSuperStartWithCell(currentCell.CellModel.m_row + 1, currentCell.CellModel.m_column, currentCell) ||
                        CanSwapSuperStartWithCell(currentCell.CellModel.m_row, currentCell.CellModel.m_column + 1, currentCell) ||
                        CanSwapSuperStartWithCell(currentCell.CellModel.m_row - 1, currentCell.CellModel.m_column, currentCell) ||
                        CanSwapSuperStartWithCell(currentCell.CellModel.m_row, currentCell.CellModel.m_column - 1, currentCell))
                    {
                        return true;
                    }
                }
            }

            // Fallback to the pattern scan, which clears the memo itself when it finds something.
            PossibleMatch possibleMatch = GetPossibleMatch();
            if (possibleMatch != null && possibleMatch.IsHavePossibleMatch)
            {
                ClearDictionaryValue();
            }

            return possibleMatch != null && possibleMatch.PossibleCell != null && possibleMatch.PossibleCell != null;
        }

        /// <summary>
        /// Accepts a neighbour of a bonus star only if it exists, holds an element, is not blocked,
        /// has no fence between it and the star, passes the transporter check, and holds a Color6
        /// or StarBonus element. Each check returns early, so later checks may rely on earlier
        /// ones; a null from GetCellView is rejected first.
        /// </summary>
        private bool CanSwapSuperStartWithCell(int row, int col, CellView current)
        {
            CellView possibleCell = GameControllerBase.GameFieldController.GetCellView(row, col);

            if (possibleCell == null)
            {
                return false;
            }

            if (possibleCell.IsCellEmpty)
            {
                return false;
            }

            if (GameControllerBase.BlockerController.IsCellUnderBlocker(possibleCell))
            {
                return false;
            }

            if (GameControllerBase.FenceController.CheckFence(possibleCell, current))
            {
                return false;
            }

            if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(possibleCell))
            {
                return false;
            }

            if ((possibleCell.ElementView.ElementModel.GetElementType() != GameElementBase.ElementType.Color6 && possibleCell.ElementView.ElementModel.GetElementType() != GameElementBase.ElementType.StarBonus))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs one pattern scan and returns its best match, or null when nothing was found. A
        /// found match resets the memo, so the next scan starts from the seeded values.
        /// </summary>
        public PossibleMatch GetPossibleMatch()
        {
            PossibleMatch match = null;
            
            InitDictionary();

            match = CheckPattern();

            if (match != null && match.IsHavePossibleMatch)
            {
                ClearDictionaryValue();
                return match;
            }

            return match;
        }

        /// <summary>
        /// Treats every cell as a center and keeps the match with the highest priority. Because the
        /// comparison is strict and count starts at 0, a match needs a priority above 0, and on a
        /// tie the first center in row-major order is kept. For example, priorities 3, 5, 5 in
        /// visit order return the first 5.
        /// </summary>
        private PossibleMatch CheckPattern()
        {
            PossibleMatch match = null;
            PossibleMatch returnMatch = null;

            int rows = 0;
            int cols = 0;

            GameFieldController fieldController = GameControllerBase.GameFieldController;
            fieldController.GetLevelDimensions(ref rows, ref cols);

            var count = 0;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    // Fresh colour counts for this center.
                    _saveColor.Clear();
                    match = GetPossibleMatch(row, col, fieldController);
                    if (match != null && match.IsHavePossibleMatch && match._priority > count)
                    {
                        count = match._priority;
                        returnMatch = match;
                    }
                }
            }

            return returnMatch;
        }

        /// <summary>
        /// Builds the candidate for one center: it validates the center, reads the four neighbours,
        /// skips the center if its layout key is marked, then tries each neighbour with Matcher. A
        /// rejected or skipped center still returns an empty PossibleMatch, not null, with
        /// IsHavePossibleMatch left false.
        /// </summary>
        private PossibleMatch GetPossibleMatch(int cellRow, int cellColumn, GameFieldController controller)
        {
            PossibleMatch match = new PossibleMatch();

            match.BaseCells = new List<CellView>();

            CellView centerCell = controller.GetCellView(cellRow, cellColumn);
            if (!CheckCenterCell(centerCell))
            {
                return match;
            }

            CellView leftCell = controller.GetCellView(cellRow, cellColumn - 1);
            CellView rightCell = controller.GetCellView(cellRow, cellColumn + 1);
            CellView upCell = controller.GetCellView(cellRow + 1, cellColumn);
            CellView downCell = controller.GetCellView(cellRow - 1, cellColumn);

            // Colours are counted before fence filtering, so a neighbour behind a fence still
            // shapes the layout key.
            CellsColor(leftCell);
            CellsColor(rightCell);
            CellsColor(upCell);
            CellsColor(downCell);

            var key = GetColorKey();

            // A marked layout means this center is not evaluated at all.
            if (_nextCell[key])
            {
                return match;
            }

            var count = 0;

            // A neighbour separated from the center by a fence becomes null, which FindPossible
            // then rejects.
            BlockFence(ref leftCell, ref centerCell);
            BlockFence(ref rightCell, ref centerCell);
            BlockFence(ref upCell, ref centerCell);
            BlockFence(ref downCell, ref centerCell);

            // Each direction passes its own pair of offsets to Matcher. Result keeps only a
            // strictly higher priority, so among equal priorities the earlier direction in the
            // order left, right, up, down wins.
            Result(FindPossible(leftCell, cellRow, cellColumn, controller, 6, 7), ref match, ref count, leftCell, centerCell);
            Result(FindPossible(rightCell, cellRow, cellColumn, controller, 5, 4), ref match, ref count, rightCell, centerCell);
            Result(FindPossible(upCell, cellRow, cellColumn, controller, 3, 2), ref match, ref count, upCell, centerCell);
            Result(FindPossible(downCell, cellRow, cellColumn, controller, 1, 0), ref match, ref count, downCell, centerCell);

            // A match marks its own layout key, except BestColors, and always marks the two- and
            // three-colour keys. Later centers with those layouts are then skipped.
            if (match.IsHavePossibleMatch)
            {
                if (key != colorOptions.BestColors)
                {
                    _nextCell[key] = true;
                }

                _nextCell[colorOptions.TwoCellColor] = true;
                _nextCell[colorOptions.ThreeCellColor] = true;
            }
            
            // Leaves the counts empty for whatever runs next.
            _saveColor.Clear();

            return match;
        }

        /// <summary>
        /// Sets the first cell to null through the ref when FenceController reports a fence between
        /// the two cells; the second cell is never changed.
        /// </summary>
        private static void BlockFence(ref CellView a, ref CellView b)
        {
            if (GameControllerBase.FenceController.CheckFence(a, b))
            {
                a = null;
            }
        }

        /// <summary>
        /// Decides whether a center can receive a move. Holes and cells that fail the transporter
        /// check are rejected. An empty cell is accepted before the blocker and element checks,
        /// because it has no element to inspect. Otherwise the cell must be unblocked and its
        /// element selectable.
        /// </summary>
        private bool CheckCenterCell(CellView center)
        {
            CellBase centerCell = center.CellModel;

            if (centerCell.IsHole())
            {
                return false;
            }

            if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(center))
            {
                return false;
            }

            if (center.IsCellEmpty)
            {
                return true;
            }

            if (GameControllerBase.BlockerController.IsCellUnderBlocker(center))
            {
                return false;
            }

            GameElementBaseView centerElementView = center.ElementView;

            GameElementBase centerElement = centerElementView.ElementModel;
            if (!centerElement.CanSelectable())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds one to the count of the neighbour's match colour. Null, empty and hole cells, and
        /// elements whose colour is None, add nothing, so they do not affect the layout key.
        /// </summary>
        private void CellsColor(CellView colorCellView)
        {
            if (Equals(colorCellView, null))
            {
                return;
            }

            CellBase colorCell = colorCellView.CellModel;

            if (colorCellView.IsCellEmpty)
            {
                return;
            }

            if (colorCell.IsHole())
            {
                return;
            }

            GameElementBaseView elementView = colorCellView.ElementView;

            GameElementBase element = elementView.ElementModel;
            if (element.GetColorForMatch() == GameElementColor.Color.None)
            {
                return;
            }

            if (_saveColor.ContainsKey(element.GetColorForMatch()))
            {
                var tmp = _saveColor[element.GetColorForMatch()];
                tmp++;
                _saveColor[element.GetColorForMatch()] = tmp;
            }
            else
            {
                _saveColor.Add(element.GetColorForMatch(), 1);
            }
        }

        /// <summary>
        /// Maps the neighbour colour counts to a key. Examples: 4 distinct colours gives None; 3
        /// colours gives ThreeCellColor; {A:2, B:2} gives TwoCellColor; a single neighbour gives
        /// None; anything else, such as {A:3} or {A:2, B:1}, gives BestColors.
        /// </summary>
        private colorOptions GetColorKey()
        {
            if (_saveColor.Count == 0)
            {
                return colorOptions.None;
            }

            if (_saveColor.Count == 4)
            {
                return colorOptions.None;
            }

            if (_saveColor.Count == 3)
            {
                return colorOptions.ThreeCellColor;
            }

            if (_saveColor.Count == 2)
            {
                // First and Last of a two-entry dictionary cover both colours, so this test picks
                // out {A:2, B:2}; two single colours, {A:1, B:1}, fall through and end as
                // BestColors.
                if (_saveColor.First().Value == 2)
                {
                    if (_saveColor.Last().Value == 2)
                    {
                        return colorOptions.TwoCellColor;
                    }
                }
            }

            if (_saveColor.Count == 1)
            {
                if (_saveColor.First().Value == 1)
                {
                    return colorOptions.None;
                }
            }
            return colorOptions.BestColors;
        }

        /// <summary>
        /// Validates a neighbour and asks Matcher about it. The neighbour must be present,
        /// non-empty, not a hole, unblocked and past the transporter check, and it must have a
        /// match colour other than None and be selectable; any failure returns null. The neighbour
        /// is recorded as the new center of a PossibleMatch with the two offsets, and
        /// Matcher.ReturnMatch is queried at the original center's coordinates. A result comes back
        /// only when WasMatchFound is set.
        /// </summary>
        private static Matcher.PatternMatchResult FindPossible(CellView newCenter, int cellRow, int cellColumn, GameFieldController controller, int Offset1, int Offset2)
        {
            Matcher.PatternMatchResult matchResult = new Matcher.PatternMatchResult();

            if (Equals(newCenter, null))
            {
                return null;
            }

            CellBase centerCell = newCenter.CellModel;

            if (newCenter.IsCellEmpty)
            {
                return null;
            }

            if (centerCell.IsHole())
            {
                return null;
            }

            if (GameControllerBase.BlockerController.IsCellUnderBlocker(newCenter))
            {
                return null;
            }

            if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(newCenter))
            {
                return null;
            }

            GameElementBaseView centerElementView = newCenter.ElementView;

            GameElementBase centerElement = centerElementView.ElementModel;
            if (centerElement.GetColorForMatch() == GameElementColor.Color.None)
            {
                return null;
            }

            if (!centerElement.CanSelectable())
            {
                return null;
            }

            PossibleMatch modMatch = new PossibleMatch();
            modMatch._offset1 = Offset1;
            modMatch._offset2 = Offset2;
            modMatch._newCenterCell = newCenter;

            matchResult = Matcher.ReturnMatch(controller, cellRow, cellColumn, modMatch);

            if (matchResult.WasMatchFound)
            {
                return matchResult;
            }

            return null;
        }

        /// <summary>
        /// Merges one direction's result into the candidate when its priority beats the best so far
        /// for this center; count is shared across the four calls and starts at 0. The matched
        /// cells replace the earlier BaseCells rather than adding to them, the neighbour becomes
        /// PossibleCell and the center MissingCell.
        /// </summary>
        private static void Result(Matcher.PatternMatchResult matchResult, ref PossibleMatch match, ref int count, CellView possibleCell, CellView missingCell)
        {
            if (matchResult == null)
            {
                return;
            }

            if (matchResult.priority > count)
            {
                match.BaseCells.Clear();
                for (int k = 0; k < matchResult.MatchedCells.Length; k++)
                {
                    match.BaseCells.Add(matchResult.MatchedCells[k]);
                }
                count = matchResult.priority;
                match.PossibleCell = possibleCell;
                match.MissingCell = missingCell;
                match._priority = matchResult.priority;
                match.IsHavePossibleMatch = true;
            }
        }

        #endregion
    }
}
