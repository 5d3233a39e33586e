/*
 * Empties the super element's cell, resets SuperElementBaseView's list of deleted super cells,
 * asks StarBonusController to compute the reward for that cell, then completes through
 * FinishCommand.
 */
using System;
using MatchGame;


public class ActivateSuperCommand : BaseCommand
{
  private readonly CellView m_superCell;
  public ActivateSuperCommand(CellView superCell, bool isNeedRunTasks) : base(isNeedRunTasks)
  {
    m_superCell = superCell;
  }

  public override void Play(Action onComplete = null)
  {
    m_superCell.EmptyCell(true);
    SuperElementBaseView.ClearDeletedSuperCellsList();
    GameControllerBase.StarBonusController.CalculateReward(m_superCell, null);
    FinishCommand(onComplete);
  }
}
