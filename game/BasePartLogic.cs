/*
 * Base for a unit of game logic that plays a queue of commands one after another. Play locks
 * element swaps and pauses the match helper, then calls the subclass's OnPlay. It undoes both only
 * when OnPlay's completion callback fires, so every OnPlay path must reach that callback.
 * Subclasses fill LogicCommands and drain it with RunCommands. Static helpers pick board cells for
 * supers, create supers, find reward cells and list super cells.
 */
using System;
using System.Collections.Generic;

public abstract class BasePartLogic
{
    /// <summary>
    /// Describes one super element to create: the target cell, the super type, and the element
    /// views passed to the creation task.
    /// </summary>
    public struct SuperCellParams
    {
        public MatchGame.CellView Cell;
        public MatchGame.GameElementSuper.SuperElementType Type;
        public List<MatchGame.GameElementBaseView> GameElementsRectTransforms;
    }

    private Queue<MatchGame.BaseCommand> m_commands;
	
	public Queue<MatchGame.BaseCommand> LogicCommands
	{
        get { return m_commands; }
	}

	/// <summary>
	/// Implementations must call onComplete when done, because Play's unlock and resume run only
	/// from there.
	/// </summary>
	protected abstract void OnPlay(Action onComplete = null);
	
	public BasePartLogic()
	{
        m_commands = new Queue<MatchGame.BaseCommand>();
	}

    public void Play(Action onPlayCompleted = null)
    {
        MatchGame.GameControllerBase.SwapElementsController.Lock();
        MatchGame.GameControllerBase.MatchHelperController.Pause();
        OnPlay(() =>
        {
            MatchGame.GameControllerBase.SwapElementsController.Unlock();
            MatchGame.GameControllerBase.MatchHelperController.Run();
            if (onPlayCompleted != null)
                onPlayCompleted();
        });
    }

    /// <summary>
    /// Plays commands strictly in sequence, dequeuing the next only when the previous one reports
    /// completion. Commands enqueued while the queue is running are played in the same pass. An
    /// empty queue calls onComplite at once.
    /// </summary>
    protected void RunCommands(Action onComplite)
    {
        if (LogicCommands.Count > 0)
        {
            MatchGame.BaseCommand command = LogicCommands.Dequeue();
            command.Play(() =>
            {
                RunCommands(onComplite);
            });
        }
        else
        {
            if (onComplite != null)
                onComplite();
        }
    }

    /// <summary>
    /// Returns the first matched cell that is empty and not under a blocker. If there is none, it
    /// changes the blocker levels of every matched cell and scans again. With tryes = 5, the cells
    /// are scanned up to five times, and null is returned after the fifth failing scan.
    /// </summary>
    public static MatchGame.CellView GetRewardCell(MatchGame.CellView[] matchedCells, int tryes = 5)
    {
        if (tryes == 0)
        {
            return null;
        }

        MatchGame.CellView rewardCell = null;

        foreach (MatchGame.CellView cell in matchedCells)
        {
            if (cell.IsCellEmpty && !MatchGame.GameControllerBase.BlockerController.IsCellUnderBlocker(cell))
            {
                rewardCell = cell;
                break;
            }
        }

        if (rewardCell == null)
        {
            foreach (MatchGame.CellView cell in matchedCells)
            {
                MatchGame.GameControllerBase.BlockerController.ChangeBlockersLevels(cell);
            }

            tryes--;

            return GetRewardCell(matchedCells, tryes);
        }

        return rewardCell;
    }

    /// <summary>
    /// Returns false at the first null cell or cell for which IsColor6InCell is false. An empty
    /// array gives true.
    /// </summary>
    public static bool IsAllElementsColor6(MatchGame.CellView[] checkedCells)
    {
        foreach (MatchGame.CellView cell in checkedCells)
        {
            if (cell == null)
            {
                return false;
            }

            if (!MatchGame.Common.IsColor6InCell(cell))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a Super element at the cell's row and column, assigns it to the cell, and queues a
    /// CreateSuperCellTask with the given element views. Callers in this document empty the cell
    /// first.
    /// </summary>
    public static void CreateSuperCell(SuperCellParams superCellParams)
    {
        int row = superCellParams.Cell.CellModel.m_row;
        int column = superCellParams.Cell.CellModel.m_column;
        MatchGame.GameObjectsFactory.ElementDescription ecd = new MatchGame.GameObjectsFactory.ElementDescription
        {
            m_type = MatchGame.GameElementBase.ElementType.Super,
            m_Row = row,
            m_Column = column,
            m_pos = MatchGame.GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(row, column),
            m_SuperType = superCellParams.Type
        };
        superCellParams.Cell.ElementView = MatchGame.GameControllerBase.GameObjectsFactory.CreateGameElement(ecd);

        // SuperCellParams is a struct passed by value, so this empty list is set only on the local
        // copy.
        if (superCellParams.GameElementsRectTransforms == null)
        {
            superCellParams.GameElementsRectTransforms = new List<MatchGame.GameElementBaseView>(0);
        }

        MatchGame.CreateSuperCellTask createTask = new MatchGame.CreateSuperCellTask(superCellParams.GameElementsRectTransforms, superCellParams.Cell.ElementView);
        MatchGame.GameControllerBase.TaskManager.AddTask(createTask, false);
    }

    public static void PlayShakeChainAnimation(MatchGame.CellView chainCell)
    {
        MatchGame.ChainView chain = MatchGame.GameControllerBase.BlockerController.ChainController.GetChain(chainCell);
        if (chain != null)
        {
            chain.PlayShakeAnimation();
        }
    }

    /// <summary>
    /// Collects cells that may host a new super. A cell qualifies if it is not a hole, not empty
    /// and not under a blocker, holds an element passing IsColor6InCell, IsStoneInCell or
    /// isMultiStone, and is not already in execCells. The result may be empty.
    /// </summary>
    public static List<MatchGame.CellView> GetCellsToPlaceSuperCell(List<MatchGame.CellView> execCells)
    {
        int width = 0;
        int heigh = 0;
        MatchGame.GameControllerBase.GameFieldController.GetLevelDimensions(ref width, ref heigh);
        List<MatchGame.CellView> cellsCanUse = new List<MatchGame.CellView>(0);
        for (int row = 0; row < width; row++)
        {
            for (int column = 0; column < heigh; column++)
            {
                MatchGame.CellView cv = MatchGame.GameControllerBase.GameFieldController.GetCellView(row, column);
                if (cv.CellModel.IsHole() || cv.IsCellEmpty)
                {
                    continue;
                }

                if (MatchGame.GameControllerBase.BlockerController.IsCellUnderBlocker(cv))
                {
                    continue;
                }

                if (!MatchGame.Common.IsColor6InCell(cv) && !MatchGame.Common.IsStoneInCell(cv) && !MatchGame.Common.isMultiStone(cv))
                {
                    continue;
                }

                if (execCells.Contains(cv))
                {
                    continue;
                }

                cellsCanUse.Add(cv);
            }
        }
        return cellsCanUse;
    }

    /// <summary>
    /// Lists every cell that holds a super and is not under a blocker. The result may be empty.
    /// </summary>
    public static List<MatchGame.CellView> CalculateSuperCells()
    {
        List<MatchGame.CellView> superCells = new List<MatchGame.CellView>();
        int width = 0;
        int heigh = 0;
        MatchGame.GameControllerBase.GameFieldController.GetLevelDimensions(ref width, ref heigh);

        for (int row = 0; row < width; row++)
        {
            for (int column = 0; column < heigh; column++)
            {
                MatchGame.CellView cv = MatchGame.GameControllerBase.GameFieldController.GetCellView(row, column);
                if (MatchGame.Common.IsSuperInCell(cv) && !MatchGame.GameControllerBase.BlockerController.IsCellUnderBlocker(cv))
                {
                    superCells.Add(cv);
                }
            }
        }

        return superCells;
    }
}
