/*
 * Applies the hammer bonus to one chosen cell and picks how to hit it from the type of element it
 * holds: blocker hits, a carpet kill, a super reward or touches spread around the cell. A fence at
 * the cell is always tried afterwards. Because the base is built with true, completion always goes
 * through TaskManager.ProcessTask. Only after that are visual states and the deleted super list
 * cleared and the caller's callback run.
 */
using System;
using MatchGame;


public class HummerBonusCommand : BaseCommand
{
  private readonly CellView m_cellView;

  public HummerBonusCommand(CellView selectCell) : base(true)
  {
    m_cellView = selectCell;
  }

  public override void Play(Action onComplete = null)
  {
    // An empty cell keeps type Empty and falls through to the final bomb branch unless one of the
    // Common checks matches it.
    GameElementBase.ElementType type = GameElementBase.ElementType.Empty;

    if(!m_cellView.IsCellEmpty)
    {
      type = m_cellView.ElementView.ElementModel.GetElementType();
    }

    if(type == GameElementBase.ElementType.StarBonus ||
       type == GameElementBase.ElementType.Weight ||
       type == GameElementBase.ElementType.Bear)
    {
      if(GameControllerBase.BlockerController.IsCellUnderBlocker(m_cellView))
      {
        GameControllerBase.BlockerController.ChangeBlockersLevelsByBomb(m_cellView, false);
      }
      else if(m_cellView.IsCellHasCarpet())
      {
        // A carpet is hit only when no blocker covers the cell; the kill params point at the cell
        // itself.
        m_cellView.TryKillCarpet(new CellView.KillEnemyParams
                                 {
                                     Row = m_cellView.CellModel.m_row,
                                     Column = m_cellView.CellModel.m_column
                                 });
      }
    }
    else if(type == GameElementBase.ElementType.Granite
            || type == GameElementBase.ElementType.Diamond
            || type == GameElementBase.ElementType.MultilevelStone
            || type == GameElementBase.ElementType.Crowd)
    {
      GameControllerBase.BlockerController.ChangeBlockersLevels(m_cellView, false);
    }
    else if(type == GameElementBase.ElementType.Super)
    {
      // Read before the bomb hit, so the reward is computed only for a super element that was not
      // covered when hit.
      bool isCellUnderBlocker = GameControllerBase.BlockerController.IsCellUnderBlocker(m_cellView);

      GameControllerBase.BlockerController.ChangeBlockersLevelsByBomb(m_cellView, true);

      if(!isCellUnderBlocker)
      {
        SuperElementBaseView.ClearDeletedSuperCellsList();
        GameControllerBase.StarBonusController.CalculateReward(m_cellView, null);
      }
    }
    else if(type == GameElementBase.ElementType.Color6 ||
            Common.IsCrystalBallTypeInCell(m_cellView, GameElementCrystalBall.CrystalBallType.Colored) ||
            Common.IsChipMovesInCell(m_cellView) ||
            Common.IsFlowerInCell(m_cellView))
    {
      // Touches spread only from an uncovered element that can touch others; the bomb hit follows
      // in both cases.
      if(!GameControllerBase.BlockerController.IsCellUnderBlocker(m_cellView) &&
         m_cellView.ElementView.ElementModel.CanTouchOthers())
      {
        GameControllerBase.TouchController.
                           CreateWaitTouchesAroundCells(m_cellView, TouchController.TouchType.TouchByBombBonus, null);
        GameControllerBase.TouchController.StartWaitTouches();
      }

      GameControllerBase.BlockerController.ChangeBlockersLevelsByBomb(m_cellView, false);
    }
    else
    {
      GameControllerBase.BlockerController.ChangeBlockersLevelsByBomb(m_cellView, false);
    }

    GameControllerBase.FenceController.TryKillFence(m_cellView);

    FinishCommand(() =>
    {
      GameControllerBase.GameFieldController.DeleteAllVisualStates();
      SuperElementBaseView.ClearDeletedSuperCellsList();
      onComplete?.Invoke();
    });
  }
}
