/*
 * Moves elements across the board into empty cells, one pass direction at a time. Each pass scans
 * line by line with FindCandidateInRow for an occupied, movable cell whose neighbour in the pass
 * direction is an empty, reachable cell. ProcessCandidate then queues the slide animation and
 * swaps the two cells' element views. The caller's exclude set is shared by every pass: each
 * destination is added to it, and a straight drop also adds the empty run beyond the destination.
 * AllDropDown moves as much as it can, while AllDropLeftRightDown stops after the first diagonal
 * move and reports NeedDropDown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public class GameElementMove
    {
        public enum DropLeftRightStates
        {
            NeedDropDown,
            DropCompleted
        }
        
        /// <summary>
        /// Runs an uncapped straight-down pass for each index from 0 to width-1; exclude and
        /// addedElements keep growing across the indices.
        /// </summary>
        public static void AllDropDown(ref HashSet<CellView> exclude, ref HashSet<CellView> addedElements)
        {
            int width = 0;
            int height = 0;

            GameControllerBase.GameFieldController.GetLevelDimensions(ref width, ref height);
            for (int i = 0; i < width; ++i)
            {
                ProcessElementsMove(ref exclude, ref addedElements, FindCandidateResult.CandidateType.Down, i);
            }
        }

        public static DropLeftRightStates AllDropLeftRightDown(
            ref HashSet<CellView> exclude,
            ref HashSet<CellView> addedelements,
            FindCandidateResult.CandidateType dropType)
        {
            int width = 0;
            int height = 0;
            GameControllerBase.GameFieldController.GetLevelDimensions(ref width, ref height);
            
            // Each index gets at most one diagonal move. Any move grows exclude and returns
            // NeedDropDown at once, so a sweep that finishes has changed nothing, and the while
            // loop ends after that one sweep with DropCompleted.
            var countBefore = exclude.Count;
            var wasMove = true;
            while (wasMove)
            {
                countBefore = exclude.Count;
                for (var i = 0; i < width; i++)
                {
                    var countBeforeIter = exclude.Count;
                    ProcessElementsMove(ref exclude, ref addedelements, dropType, i, 1);

                    if (countBeforeIter != exclude.Count)
                        return DropLeftRightStates.NeedDropDown;
                }

                if (countBefore == exclude.Count)
                    wasMove = false;
            }

            return DropLeftRightStates.DropCompleted;
        }

        private static void ProcessElementsMove(
            ref HashSet<CellView> exclude,
            ref HashSet<CellView> selectedElements,
            FindCandidateResult.CandidateType moveType,
            int row,
            int limit = -1)
        {
            // Caps the search at 100 iterations per call and logs an error once the cap is used
            // up.
            var countIterations = 100;
            var itemsAddedForMove = 0;
            while (countIterations > 0)
            {
                --countIterations;
                var result = FindCandidateInRow(exclude, moveType, row);
                if (!result.isFind)
                {
                    break;
                }
                
                // The destination joins exclude, so this pass never picks it again as a mover or a
                // landing cell. It also joins the caller's set of cells that received an element.
                exclude.Add(result.m_dropdownTo);
                selectedElements.Add(result.m_dropdownTo);
                ProcessCandidate(result);
                if (moveType == FindCandidateResult.CandidateType.Down)
                {
                    BlockColumn(result.m_dropdownTo, ref exclude);
                }

                // A limit of -1 means no cap beyond the 100 iterations; the diagonal pass passes
                // 1, so the call returns after one move.
                if (limit == -1)
                    continue;

                ++itemsAddedForMove;
                if (itemsAddedForMove >= limit)
                {
                    return;
                }
            }

            if (countIterations <= 0)
            {
                Debug.LogError("Endless while loop find, Something is wrong in logic");
            }
        }

        /// <summary>
        /// Walks from the row below the given cell toward row 0 in the same column, adding each
        /// empty, non-hole cell to the blocked set and stopping at the first missing, hole or
        /// occupied cell. Each visited cell that is a portal entry also blocks its exit cell and,
        /// through BlockColumn again, the run beyond that exit.
        /// </summary>
        public static void BlockColumn(CellView cell, ref HashSet<CellView> blockedCells)
        {
            BlockTeleport(cell, ref blockedCells);

            var portalsController = GameControllerBase.PortalsController;
            var gameFieldController = GameControllerBase.GameFieldController;
            for (var i = cell.CellModel.m_row - 1; i >= 0; --i)
            {
                var blockCandidate = gameFieldController.GetCellView(i, cell.CellModel.m_column);
                
                if(!AddCellToBlocked(blockCandidate, ref blockedCells))
                    return;
                
                BlockTeleport(blockCandidate, ref blockedCells);
            }
        }

        /// <summary>
        /// Returns true only when the cell was added, which tells callers whether to keep walking.
        /// </summary>
        private static bool AddCellToBlocked(CellView cell, ref HashSet<CellView> blockedCells)
        {
            if (cell == null)
                return false;

            if (cell.CellModel.IsHole())
                return false;
            
            if( !cell.IsCellEmpty)
                return false;
                
            blockedCells.Add(cell);

            return true;
        }

        private static void BlockTeleport(CellView cell, ref HashSet<CellView> blockedCells)
        {
            var portalsController = GameControllerBase.PortalsController;
            var gameFieldController = GameControllerBase.GameFieldController;

            // With no portals there is nothing to follow, so the portal lookup is skipped.
            if (portalsController.PortalsCounter == 0)
            {
                return;
            }

            var portal = portalsController.GetPortal(cell.CellModel.m_row, cell.CellModel.m_column);
            if (portal != null)
            {
                var model = portal.m_PortalModel;
                // Only an entry portal leads anywhere. Its exit column is walked only when
                // AddCellToBlocked accepts the exit cell.
                if (model.m_IsEntry)
                {
                    var targetRow = model.ExitRow;
                    var targetColumn = model.ExitColumn;
                    var targetCell = gameFieldController.GetCellView(targetRow, targetColumn);
                    if (AddCellToBlocked(targetCell, ref blockedCells))
                    {
                        BlockColumn(targetCell, ref blockedCells);
                    }
                }
            }
        }

        private static void ProcessCandidate(FindCandidateResult res)
        {
            var linePoints = new Vector2[2];
            linePoints[0] = res.m_dropdownFrom.ElementView.gameObject.transform.localPosition;
            linePoints[1] = res.m_dropdownTo.gameObject.transform.localPosition;
            
            GameControllerBase.TaskManager.AddTask(
                new MoveObjectByLineTask(
                    res.m_dropdownFrom.ElementView.gameObject,
                    res.m_line,
                    null,
                    null,
                    0.0f),
                false);

            // The element views are swapped right after the task is queued, not when it completes,
            // so the source cell takes the destination's former view at once.
            var temp = res.m_dropdownFrom.ElementView;
            res.m_dropdownFrom.ElementView = res.m_dropdownTo.ElementView;
            res.m_dropdownTo.ElementView = temp;
        }

        private static FindCandidateResult FindCandidateInRow(
            HashSet<CellView> exclude,
            FindCandidateResult.CandidateType type,
            int row)
        {
            int width = 0;
            int height = 0;
            
            var gameFieldController = GameControllerBase.GameFieldController;
            var blockerController = GameControllerBase.BlockerController;
            var fenceController = GameControllerBase.FenceController;
            var transporterController = GameControllerBase.TransporterController;
            var generatorController = GameControllerBase.GeneratorController;
            gameFieldController.GetLevelDimensions(ref width, ref height);

            // Offsets, as (row, column), from the occupied cell to the cell it moves into: Down
            // (-1,0), Down_Left (-1,-1), Down_Right (-1,+1), Up (+1,0).
            sbyte dRow = 0;
            sbyte dCol = 0;
            switch (type)
            {
                case FindCandidateResult.CandidateType.Down:
                    dRow = -1;
                    dCol = 0;
                    break;
                case FindCandidateResult.CandidateType.Down_Left:
                    dRow = -1;
                    dCol = -1;
                    break;
                case FindCandidateResult.CandidateType.Down_Right:
                    dRow = -1;
                    dCol = 1;
                    break;
                case FindCandidateResult.CandidateType.Up:
                    dRow = 1;
                    dCol = 0;
                    break;
            }

            FindCandidateResult res;
            res = new FindCandidateResult();

            // Scans the line at the given first index over second indices 0 to height-1, and the
            // first match wins. Here dropdownTo names the occupied cell that will move and
            // dropdownFrom the empty neighbour; in the result, m_dropdownFrom holds the moving
            // cell and m_dropdownTo the empty one.
            for (int i = 0; i < height; ++i)
            {
                var dropdownTo = gameFieldController.GetCellView(row, i);

                if (dropdownTo.CellModel.IsHole())
                    continue;
                
                if (exclude.Contains(dropdownTo))
                    continue;

                if (dropdownTo.IsCellEmpty)
                    continue;
                
                if( !transporterController.IsCellWithLilyOrWithoutTransporter(dropdownTo))
                    continue;
                
                if( (type == FindCandidateResult.CandidateType.Down
                     || type == FindCandidateResult.CandidateType.Down_Left
                     || type == FindCandidateResult.CandidateType.Down_Right) 
                    && !dropdownTo.ElementView.ElementModel.CanDropDown())
                    continue;
                
                if(type == FindCandidateResult.CandidateType.Up && !dropdownTo.ElementView.ElementModel.CanMoveDown())
                    continue;

                // Chain blockers are consulted only when some chain exists; a chained element does
                // not move.
                if (blockerController.ChainController.ChainsCount != 0 && blockerController.IsCellUnderBlocker(dropdownTo))
                    continue;

                // Example: a Down search at (4, 2) looks at (3, 2), and a Down_Right search at (4,
                // 2) looks at (3, 3).
                var candidateRow = (row + dRow);
                var candidateCol = (i + dCol);
                var dropdownFrom = gameFieldController.GetCellView(candidateRow, candidateCol);
                if(dropdownFrom == null)
                    continue;
                
                if (dropdownFrom.CellModel.IsHole())
                    continue;
                
                if (exclude.Contains(dropdownFrom))
                    continue;
                
                // A fence between the two cells stops the move; CheckFence is called only when
                // some fence exists.
                if (fenceController.GetFenceCount() != 0 && fenceController.CheckFence(dropdownTo, dropdownFrom))
                    continue;
                
               
                
                if (!transporterController.IsCellWithLilyOrWithoutTransporter(dropdownFrom))
                    continue;
                
                if (type == FindCandidateResult.CandidateType.Down_Left
                    || type == FindCandidateResult.CandidateType.Down_Right)
                {
                    // Generator blocks down moves
                    if (generatorController.IsCellIsGeneratorCell(dropdownFrom))
                        continue;
                    
                    // For a diagonal move, dropCell_Left is the cell one row below the mover in
                    // its own column, and left_candidateCell is the mover's side neighbour toward
                    // the target. These are the two corners of the diagonal step.
                    // dropCell_Left_left below names the same cell as dropCell_Left.
                    var dropCell_Left = gameFieldController.GetCellView(row - 1, i);
                    var left_candidateCell = gameFieldController.GetCellView(candidateRow + 1, candidateCol);

                    // The four tests reject the move when each two-step route, through the cell
                    // below or through the side neighbour, has a fence on one of its steps. A
                    // diagonal move therefore needs one route clear at both steps.
                    if (fenceController.GetFenceCount() != 0)
                    {
                        if (fenceController.CheckFence(dropCell_Left, dropdownFrom)
                            && fenceController.CheckFence(left_candidateCell, dropdownFrom))
                        {
                            continue;
                        }

                        if (fenceController.CheckFence(dropCell_Left, dropdownFrom) 
                            &&  !fenceController.CheckFence(left_candidateCell, dropdownFrom)
                            && fenceController.CheckFence(dropdownTo, left_candidateCell))
                        {
                            continue;
                        }

                        if (fenceController.CheckFence(dropdownTo, left_candidateCell) 
                            &&  fenceController.CheckFence(dropdownTo, dropCell_Left))
                        {
                            continue;
                        }
                        var dropCell_Left_left = gameFieldController.GetCellView(row - 1, i);
                        if (fenceController.CheckFence(left_candidateCell, dropdownFrom) 
                            && !fenceController.CheckFence(dropdownFrom, dropCell_Left) 
                            && fenceController.CheckFence(dropdownTo, dropCell_Left_left))
                        {
                            continue;
                        }
                    }
                }
                
                // Only an empty neighbour ends the search; an occupied one lets the scan go on to
                // the next cell in the line.
                if (dropdownFrom.IsCellEmpty)
                {
                    res.m_dropdownFrom = dropdownTo;
                    res.m_dropdownTo = dropdownFrom;
                    res.m_type = type;
                    res.m_line = new Vector2[2];
                    res.m_line[0] = res.m_dropdownFrom.gameObject.transform.
                                            localPosition;
                    res.m_line[1] = res.m_dropdownTo.gameObject.transform.
                                            localPosition;
                    res.isFind = true;

                    return res;
                }
            }

            // A false isFind tells ProcessElementsMove that this line has no more moves.
            res.isFind = false;
            return res;
        }

        /// <summary>
        /// For straight moves this answers true. For diagonal moves it looks at the cell one column
        /// higher than the candidate and answers false only when that cell exists, is not a hole
        /// and is empty.
        /// </summary>
        private static bool CanDropLeftOrRight(FindCandidateResult.CandidateType type, CellView candidate)
        {
            if (type != FindCandidateResult.CandidateType.Down_Left
                && type != FindCandidateResult.CandidateType.Down_Right)
            {
                return true;
            }

            GameFieldController gameFieldController = GameControllerBase.GameFieldController;

            int row = candidate.CellModel.m_row;
            int column = candidate.CellModel.m_column;

            CellView left = gameFieldController.GetCellView(row, column + 1);        
            if (left == null)
            {
                return true;
            }

            if (left.CellModel.IsHole())
            {
                return true;
            }
            
            return left.IsCellEmpty ? false : true;
        }

        /// <summary>
        /// Describes one found move: the moving and landing cells, the two-point path for the
        /// animation, the pass direction, and whether a move was found at all.
        /// </summary>
        public struct FindCandidateResult
        {
            public enum CandidateType
            {
                Down,
                Down_Left,
                Down_Right,
                Up
            }

            public CellView m_dropdownFrom;
            public CellView m_dropdownTo;
            public Vector2[] m_line;
            public CandidateType m_type;
            public bool isFind;
        }
    }
}
