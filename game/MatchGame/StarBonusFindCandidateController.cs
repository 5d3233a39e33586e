/*
 * Scans the game field to choose cells for star placement and for a bonus star's effect.
 * FindVictimWithColorNear and FindVictim apply the same cell filter: not a hole, not under a
 * blocker, not excluded, allowed by the transporter controller, and either empty or holding an
 * element a star may fall on. The two differ in how they rank the cells that pass.
 * FindRemoveElement simply collects cells by match colour. All three visit cells through
 * CreatePassageAcrossField and gather results in lists captured by the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchGame
{
    public static class StarBonusFindCandidateController
    {
        /// <summary>
        /// Initial search victim 
        /// </summary>
        /// <param name="isFindTargetColor">true if the closest target</param>
        /// <param name="execList">excludable list</param>
        /// <returns></returns>
        public static List<CellView> FindVictimWithColorNear(bool isFindTargetColor, List<CellView> execList = null)
        {
            // Each passing cell is added at most once, because the neighbour loop breaks on the
            // first match.
            List<CellView> cellNearColor = new List<CellView>();

            GameControllerBase.GameFieldController.CreatePassageAcrossField(
                (cell, row, column) =>
                {
                    if (cell.CellModel.IsHole())
                    {
                        return;
                    }
                    if(GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                    {
                        return;
                    }
                    if (execList !=null && execList.Contains(cell))
                    {
                        return;
                    }

                    // Empty cells pass; an occupied cell needs an element that allows a star to
                    // fall on it.
                    if (!cell.IsCellEmpty && !cell.ElementView.ElementModel.CanStarFallOnThisElement())
                    {
                        return;
                    }

                    if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(cell))
                    {
                        return;
                    }

                    // Only the four orthogonal neighbours count, not diagonals.
                    CellView[] nearCells = new[]
                    {
                        GameControllerBase.GameFieldController.GetCellView(row, column + 1),
                        GameControllerBase.GameFieldController.GetCellView(row, column - 1),
                        GameControllerBase.GameFieldController.GetCellView(row + 1, column),
                        GameControllerBase.GameFieldController.GetCellView(row - 1, column)
                    };
                    foreach (CellView nearCell in nearCells)
                    {
                        // A neighbour qualifies when it holds a colour element and is free of
                        // blockers. If isFindTargetColor is set, it must also match a target
                        // colour. No fence may lie between it and the candidate.
                        if(!Common.IsColor6InCell(nearCell) || GameControllerBase.BlockerController.IsCellUnderBlocker(nearCell))
                        {
                            continue;
                        }
                        if (isFindTargetColor)
                        {
                            if (!Common.IsColorTarget(nearCell))
                            {
                                continue;
                            }
                        }
                        if (GameControllerBase.FenceController.CheckFence(nearCell, cell))
                        {
                            continue;
                        }
                        cellNearColor.Add(cell);
                        break;
                    }

                }
                );
            
            return cellNearColor;
        }
        

        /// <summary>
        /// Returns a single group by priority: colour cells first, then stones, then empty cells,
        /// or null when no cell passes. For example, no colour cells, two stones and five empties
        /// return the two stones.
        /// </summary>
        public static List<CellView> FindVictim( List<CellView> execList= null)
        {
            List<CellView> stones = new List<CellView>();
            List<CellView> colors = new List<CellView>();
            List<CellView> empties = new List<CellView>();

            GameControllerBase.GameFieldController.CreatePassageAcrossField(
                (cell, row, column) =>
                {
                    if (cell.CellModel.IsHole())
                    {
                        return;
                    }
                    if (GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                    {
                        return;
                    }
                    if (execList != null && execList.Contains(cell))
                    {
                        return;
                    }

                    if (!GameControllerBase.TransporterController.IsCellWithLilyOrWithoutTransporter(cell))
                    {
                        return;
                    }

                    if (cell.IsCellEmpty)
                    {
                        empties.Add(cell);
                    }
                    else
                    {
                        // Occupied cells must accept a falling star. Those that are neither a
                        // colour element, a coloured crystal ball nor a stone are not collected at
                        // all.
                        if (!cell.ElementView.ElementModel.CanStarFallOnThisElement())
                        {
                            return;
                        }
                        if (Common.IsColor6InCell(cell)
                            || Common.IsCrystalBallTypeInCell(cell, GameElementCrystalBall.CrystalBallType.Colored))
                        {
                            colors.Add(cell);
                        }
                        else if (Common.IsStoneInCell(cell)
                            || Common.isMultiStone(cell))
                        {
                            stones.Add(cell);
                        }
                    }
                }
            );

            if (colors.Count > 0)
            {
                return colors;
            }
            
            if (stones.Count > 0)
            {
                return stones;
            }

            if (empties.Count > 0)
            {
                return empties;                
            }
            return null;
        }


        /// <summary>
        /// Collects every cell whose element's match colour equals color. The result is an empty
        /// list, never null, when nothing matches.
        /// </summary>
        public static List<CellView> FindRemoveElement(GameElementColor.Color color)
        {
            List<CellView> cellsToAddColors = new List<CellView>();

            GameControllerBase.GameFieldController.CreatePassageAcrossField(
                delegate(CellView cv, int row, int column)
                {
                    // Null cells and empty cells are skipped before the element is read.
                    if (cv == null || cv.ElementView == null)
                    {
                        return;
                    }
                    GameElementBase element = cv.ElementView.ElementModel;
                    if (element.GetColorForMatch() == color)
                    {
                        cellsToAddColors.Add(cv);
                    }
                }
            );

            return cellsToAddColors;
        }

    }

}
