/*
 * Activates a bonus star on the given cell with the chosen colour through StarBonusController. One
 * callback sets the score's Points value and the other finishes the command.
 */
using System;
using MatchGame;

public class SwapStarWithColorCommand : BaseCommand
{
  private readonly CellView            m_starCellView;
  private readonly GameElementColor.Color m_color;

  public SwapStarWithColorCommand(CellView starCellView, GameElementColor.Color color, bool isNeedRunTasks = true):
      base(isNeedRunTasks)
  {
    // Only the cell is checked, because the colour is an enum value and cannot be null.
    if(starCellView == null)
      throw new NullReferenceException("StarCell or color can't be null !!! Please, check TurnPlayerLogic ...");

    m_starCellView = starCellView;
    m_color        = color;
  }

  public override void Play(Action onComplete=null)
  {
    StarBonusController.ActivateBonusStar(m_starCellView, m_color, () =>
    {
      GameControllerBase.ScoreController.Points = 6;
    }, () =>
    {
      FinishCommand(onComplete);
    });
  }
}
