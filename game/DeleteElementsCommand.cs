/*
 * Handles cells about to be removed: it optionally queues touch effects around them, then walks a
 * copy of the list and calls ChangeBlockersLevels on each visited cell. When a visited cell
 * belongs to a chain, both ends of that chain pair are dropped from the copy.
 */
using System;
using System.Linq;
using MatchGame;


public class DeleteElementsCommand : BaseCommand
{
  private readonly CellView[] m_matchedCells;
  private readonly bool       m_isNeedTouch;

  public DeleteElementsCommand(CellView[] matchedCells, bool isNeedTouch, bool isNeedRunTasks) :

      base(isNeedRunTasks)
  {
    m_matchedCells = matchedCells;
    m_isNeedTouch = isNeedTouch;
  }

  public override void Play(Action onComplete = null)
  {
    if (m_isNeedTouch && m_matchedCells != null && m_matchedCells.Length > 0)
    {
      GameControllerBase.TouchController.CreateWaitTouchesAroundCells(m_matchedCells, TouchController.TouchType.TouchByColor6);
    }

    // Edit matchCells
    var matchedCells = m_matchedCells.ToList();
    // Remove chain cells
    for (int i = 0; i < matchedCells.Count; i++)
    {
      CellView cellView = matchedCells[i];

      ChainView chainView = GameControllerBase.BlockerController.ChainController.GetChain(cellView);
      if (chainView != null)
      {
        // Remove both cells of the chain pair
        ChainModel chainModel = chainView.ChainModel;

        matchedCells.RemoveAll((cell) => cell.CellModel.m_row == chainModel.FirstElementRow &&
                                         cell.CellModel.m_column == chainModel.FirstElementColumn ||
                                         cell.CellModel.m_row == chainModel.SecondElementRow &&
                                         cell.CellModel.m_column == chainModel.SecondElementColumn);
        // i-- assumes RemoveAll took out the current cell, so the cell that shifted into index i
        // is checked next; a chain partner later in the list is never visited.
        i--;
      }

      // Runs for chain cells too, because cellView was read before the removal.
      GameControllerBase.BlockerController.ChangeBlockersLevels(cellView, false);
    }

    if (m_isNeedTouch)
    {
      GameControllerBase.TouchController.StartWaitTouches();
    }

    FinishCommand(onComplete);
  }
}
