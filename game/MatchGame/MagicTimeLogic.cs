/*
 * Runs a fixed budget of board rounds after a transformation command. Each round scans the board
 * and, by priority, recolours star bonuses into distinct match colours found on the board,
 * activates every super, or changes nothing. It then resolves automatic matches until none remain
 * and lets elements fall. _countFallInTransformation counts down once per closing fall, and at
 * zero the stored completion runs. Every step is chained through RunCommands callbacks, so rounds
 * never overlap.
 */
using System;
using System.Collections.Generic;

namespace MatchGame
{
    public class MagicTimeLogic : BasePartLogic
    {
        private Action _onComplete;
        /// <summary>
        /// Round budget. It starts at 3 and drops by one each time CheckAutoMatch ends with a fall.
        /// </summary>
        private int _countFallInTransformation;

        public MagicTimeLogic()
        {
            _countFallInTransformation = 3;
        }

        protected override void OnPlay(Action onComplete = null)
        {
            _onComplete = onComplete;

            LogicCommands.Enqueue(new TurnTransformationCommand(true));
            // TurnTransformationCommand runs first, so the first scan already sees the supers it
            // created.
            RunCommands(CheckIsFinishTransformation);
        }

        /// <summary>
        /// Gives each star a random colour from colors and removes that colour, so no two stars
        /// share one. With 3 stars and 2 colours, the third star is left unchanged. A fall and
        /// match resolution follow.
        /// </summary>
        private void ActivateStarCells(List<CellView> stars, List<GameElementColor.Color> colors)
        {
            foreach (var star in stars)
            {
                if (colors.Count == 0)
                {
                    break;
                }
                int randomColor = Rand.Logic.Next(0, colors.Count);
                LogicCommands.Enqueue(new SwapStarWithColorCommand(star, colors[randomColor], false));
                colors.RemoveAt(randomColor);
            }
            LogicCommands.Enqueue(new FallElementsCommand(true));

            RunCommands(() => CheckAutoMatch(CheckIsFinishTransformation));
        }

        private void ActivateSuperCells(List<CellView> superCells)
        {
            foreach (var super in superCells)
            {
                LogicCommands.Enqueue(new ActivateSuperCommand(super, false));
            }

            // The fall is queued only once the task manager processes the activation results.
            RunCommands(() => 
            { 
                GameControllerBase.TaskManager.ProcessTask(() => 
                {
                    LogicCommands.Enqueue(new FallElementsCommand(true));
                    RunCommands(() => CheckAutoMatch(CheckIsFinishTransformation));
                });
            });
        }

        /// <summary>
        /// Starts each round or finishes when the budget is spent. Traced from the start value of
        /// 3, rounds run at counts 3, 2 and 1, and the fourth call sees 0 and invokes _onComplete.
        /// </summary>
        private void CheckIsFinishTransformation()
        {
            if (_countFallInTransformation <= 0)
            {
                if (_onComplete != null)
                {
                    _onComplete();
                }
                return;
            }

            List<CellView> stars = new List<CellView>();
            List<GameElementColor.Color> colors = new List<GameElementColor.Color>();
            List<CellView> supers = new List<CellView>();
            GameControllerBase.GameFieldController.CreatePassageAcrossField((cell, row, column) =>
            {
                // Stars are checked before supers, so a star cell never counts as a super. A star
                // or super under a blocker falls through to the colour branch.
                if (Common.IsBonusStarInCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                {
                    stars.Add(cell);
                }
                else if (Common.IsSuperInCell(cell) && !GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
                {
                    supers.Add(cell);
                }
                else if (!cell.IsCellEmpty)
                {
                    if (cell.ElementView.ElementModel.GetColorForMatch() == GameElementColor.Color.None)
                    {
                        // Returning here skips only this cell; the scan goes on with the next one.
                        return;
                    }

                    if (!colors.Contains(cell.ElementView.ElementModel.GetColorForMatch()))
                    {
                        colors.Add(cell.ElementView.ElementModel.GetColorForMatch());
                    }
                }
            });

            // Stars are recoloured only if at least one colour exists. Otherwise supers are
            // activated, and failing that only match resolution runs.
            if (stars.Count != 0 && colors.Count != 0)
            {
                ActivateStarCells(stars, colors);
            }
            else if (supers.Count != 0)
            {
                ActivateSuperCells(supers);
            }
            else
            {
                CheckAutoMatch(CheckIsFinishTransformation);
            }
        }

        /// <summary>
        /// Repeats match resolution while a match exists and budget remains. The closing pass
        /// queues a fall, spends one unit of budget, then calls onComplete.
        /// </summary>
        private void CheckAutoMatch(Action onComplete)
        {
            Matcher.MatchResult mathResult = Matcher.FindMatch();
            if (mathResult != null && _countFallInTransformation > 0)
            {
                if (mathResult.PatternDescription.m_SuperSellReward != GameElementSuper.SuperElementType.None)
                {
                    LogicCommands.Enqueue(new DeleteElementsCommand(mathResult.PattenrMatchResult.MatchedCells, true, false));
                    LogicCommands.Enqueue(new CreateSuperByElementsCommand(mathResult, true, null));
                }
                else
                {
                    LogicCommands.Enqueue(new DeleteElementsCommand(mathResult.PattenrMatchResult.MatchedCells, true, true));
                }

                RunCommands(() =>
                {
                    SuperElementBaseView.ClearDeletedSuperCellsList();
                    CheckAutoMatch(onComplete);
                });
            }
            else
            {
                GameControllerBase.TaskManager.ProcessTask(() =>
                {
                    LogicCommands.Enqueue(new FallElementsCommand(true));
                    _countFallInTransformation--;
                    RunCommands(onComplete);
                });
            }
        }
    }
}
