/*
 * Resolves one player swap between two cells as a chain of asynchronous steps. OnPlay turns away
 * swaps stopped by a blocker or a fence and handles a star-with-star swap directly. Otherwise it
 * swaps the elements and calls FillingTurnInfo, which records what each cell holds after the swap
 * and enters CheckMatch. CheckMatch re-enters itself through RunCommands while matches keep
 * appearing. When none are left, it either swaps back or queues falling and finishes. TurnState
 * records the outcome, and _isMakeTurn limits MakeTurn to one call per swap.
 */
using System;
using MatchGame;

public class TurnPlayerLogic : BasePartLogic
{
    /// <summary>
    /// None means no match and no activation, which makes MatchLogic skip falling elements. The
    /// other two values mean the turn counted.
    /// </summary>
    public enum State
    {
        DeleteElements,
        ActivateSuperInSwap,
        None
    }
    /// <summary>
    /// A snapshot of both cells' element types and match colours, taken once after the swap. Later
    /// passes keep using it even after deletions have changed the cells.
    /// </summary>
    public struct TurnInfo
    {
        public GameElementBase.ElementType FromType;
        public GameElementBase.ElementType ToType;
        public GameElementColor.Color StoreColorFrom;
        public GameElementColor.Color StoreColorTo;
    }

    private readonly CellView _from;
    private readonly CellView _to;
    private Action _onComplite;
    /// <summary>
    /// Set at the first MakeTurn so that repeated CheckMatch passes do not count extra turns.
    /// </summary>
    private bool _isMakeTurn;
    private TurnInfo _turnInfo;

    public TurnPlayerLogic(CellView from, CellView to)
    {
        // Every branch of OnPlay dereferences both cells, so null is rejected up front.
        if (from == null || to == null)
        {
            throw new NullReferenceException("Turn cell can't be null ! Please, check select cell logic ...");
        }

        _from = from;
        _to = to;
        TurnState = State.None;
    }

    public State TurnState { get; private set; }

    /// <summary>
    /// The blocker and fence branches run the queue with onComplete and leave TurnState at None, so
    /// the turn is not counted.
    /// </summary>
    protected override void OnPlay(Action onComplete = null)
    {
        _onComplite = onComplete;
        if (GameControllerBase.BlockerController.IsCellUnderBlocker(_from))
        {
            PlayShakeChainAnimation(_from);
            RunCommands(onComplete);
            return;
        }
        if (GameControllerBase.BlockerController.IsCellUnderBlocker(_to))
        {
            PlayShakeChainAnimation(_to);
            _from.ElementView.NoPossibilityOfSwap(GameControllerBase.SwapElementsController.GetDirection());
            RunCommands(onComplete);
            return;
        }
        if (GameControllerBase.FenceController.CheckFence(_from, _to))
        {
            _from.ElementView.NoPossibilityOfSwap(GameControllerBase.SwapElementsController.GetDirection());
            RunCommands(onComplete);
            return;
        }


        // Two stars swapped together score 20 and go straight to their own command plus free-bear
        // and fall commands, skipping matching. ActivateSuperInSwap makes MatchLogic follow up
        // with falling elements.
        if (Common.IsBonusStarInCell(_from) && Common.IsBonusStarInCell(_to))
        {
            GameControllerBase.ScoreController.Points = 20;
            LogicCommands.Enqueue(new TwoStarSwapCommand(_from, _to));
            LogicCommands.Enqueue(new FreeBearCommand());
            LogicCommands.Enqueue(new FallElementsCommand());
            GameControllerBase.TutorialController.FinishTutorialStep();
            GameControllerBase.Instance.MakeTurn();
            TurnState = State.ActivateSuperInSwap;
            RunCommands(onComplete);
            return;
        }

        // The match check starts only when the swap finishes, through the FillingTurnInfo
        // callback.
        _from.Swap(_to, SwapWithShakeType.ShakeFirst, ShakeType.Default, FillingTurnInfo);
    }

    private void FillingTurnInfo()
    {
        // Empty cells keep Empty and None, so they fail the later Super and StarBonus tests.
        _turnInfo.FromType = GameElementBase.ElementType.Empty;
        _turnInfo.ToType = GameElementBase.ElementType.Empty;
        _turnInfo.StoreColorFrom = GameElementColor.Color.None;
        _turnInfo.StoreColorTo = GameElementColor.Color.None;
        if (!_from.IsCellEmpty)
        {
            _turnInfo.FromType = _from.ElementView.ElementModel.GetElementType();
            _turnInfo.StoreColorFrom = _from.ElementView.ElementModel.GetColorForMatch();
        }
        if (!_to.IsCellEmpty)
        {
            _turnInfo.ToType = _to.ElementView.ElementModel.GetElementType();
            _turnInfo.StoreColorTo = _to.ElementView.ElementModel.GetColorForMatch();
        }

        CheckMatch();
    }

    /// <summary>
    /// Each found match queues deletion and super creation, then runs this method again once the
    /// commands have run. A pass that finds no match ends the turn.
    /// </summary>
    private void CheckMatch()
    {
        var foundMatch = Matcher.FindMatch(new[] { _from, _to });

        if (foundMatch != null)
        {
            TurnState = State.DeleteElements;
            GameControllerBase.TouchController.CreateWaitTouchesAroundCells(foundMatch.PattenrMatchResult.MatchedCells, TouchController.TouchType.TouchByColor6);
            LogicCommands.Enqueue(new DeleteElementsCommand(foundMatch.PattenrMatchResult.MatchedCells, false, false));
            // Activation happens at most once per turn, because after it sets ActivateSuperInSwap
            // later calls return early.
            ActivateSuperCellInSwap(false);
            // The super element is created at _to if _to is part of the match, and at _from
            // otherwise.
            var superCell = foundMatch.IsCellInMatch(_to) ? _to : _from;
            LogicCommands.Enqueue(new CreateSuperByElementsCommand(foundMatch, false, superCell));
            ActivateStarCellInSwap();
            if (!_isMakeTurn)
            {
                GameControllerBase.TutorialController.FinishTutorialStep();
                GameControllerBase.Instance.MakeTurn();
                _isMakeTurn = true;
            }

            // Because TurnState is now DeleteElements, the final no-match pass queues falling
            // instead of swapping back.
            RunCommands(CheckMatch);
        }
        else
        {
            ActivateSuperCellInSwap();
            ActivateStarCellInSwap();
            // None here means no pass found a match and nothing was activated. The swap is undone,
            // the original callback is called, and TurnState stays None.
            if (TurnState == State.None)
            {
                _to.Swap(_from, SwapWithShakeType.SwapFirst, ShakeType.Inert, _onComplite);
            }
            else
            {
                LogicCommands.Enqueue(new FreeBearCommand());
                LogicCommands.Enqueue(new FallElementsCommand());
                if (!_isMakeTurn)
                {
                    GameControllerBase.TutorialController.FinishTutorialStep();
                    GameControllerBase.Instance.MakeTurn();
                    _isMakeTurn = true;
                }
                // Touch waiting starts and the queued commands run inside a task handed to
                // TaskManager, not immediately.
                GameControllerBase.TaskManager.ProcessTask(() =>
                {
                    GameControllerBase.TouchController.StartWaitTouches();
                    RunCommands(_onComplite);
                });
            }
        }
    }

    /// <summary>
    /// Queues activation for whichever swapped cell held a super, choosing _from when both did.
    /// </summary>
    private void ActivateSuperCellInSwap(bool isNeedRunTasks = true)
    {
        if (TurnState == State.ActivateSuperInSwap)
        {
            return;
        }

        if (_turnInfo.FromType != GameElementBase.ElementType.Super && _turnInfo.ToType != GameElementBase.ElementType.Super)
        {
            return;
        }

        var superCell = _turnInfo.FromType == GameElementBase.ElementType.Super ? _from : _to;
        TurnState = State.ActivateSuperInSwap;
        LogicCommands.Enqueue(new ActivateSuperCommand(superCell, isNeedRunTasks));
    }

    private void ActivateStarCellInSwap()
    {
        if (TurnState == State.ActivateSuperInSwap)
        {
            return;
        }

        // Emptiness is checked on the live cells, not on the snapshot, so a cell emptied by a
        // deletion pass prevents star activation.
        if (_from.IsCellEmpty || _to.IsCellEmpty)
        {
            return;
        }

        bool needActivate = _turnInfo.FromType == GameElementBase.ElementType.StarBonus && _turnInfo.StoreColorTo != GameElementColor.Color.None ||
                            _turnInfo.ToType == GameElementBase.ElementType.StarBonus && _turnInfo.StoreColorFrom != GameElementColor.Color.None;
        if (!needActivate)
        {
            return;
        }

        var starCell = _turnInfo.FromType == GameElementBase.ElementType.StarBonus ? _from : _to;
        // The colour is StoreColorFrom whenever that is not None, even when _from holds the star.
        // Otherwise it is StoreColorTo, so the star's own match colour can decide which colour is
        // used.
        var color = _turnInfo.StoreColorFrom != GameElementColor.Color.None ? _turnInfo.StoreColorFrom : _turnInfo.StoreColorTo;

        TurnState = State.ActivateSuperInSwap;
        LogicCommands.Enqueue(new SwapStarWithColorCommand(starCell, color));
    }
}
