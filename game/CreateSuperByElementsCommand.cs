/*
 * Turns a match whose pattern carries a super reward into a new super element. It picks an empty
 * reward cell, gathers the matched elements' views from pending kill tasks, and hands both to
 * BasePartLogic.CreateSuperCell. The kill tasks it claims are removed from TaskManager, so it must
 * run while they are still accumulated and not yet processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MatchGame;
using UnityEngine;

public class CreateSuperByElementsCommand : BaseCommand
{
  private readonly Matcher.MatchResult m_matchResult;
  private CellView m_cellForReward;
  private Action m_onComplite;

  public CreateSuperByElementsCommand(Matcher.MatchResult matchResult, bool isNeedRunTasks,
                                      CellView cellForReward = null) : base(isNeedRunTasks)
  {
    m_matchResult = matchResult;
    m_cellForReward = cellForReward;
  }

  public override void Play(Action onComplete = null)
  {
    m_onComplite = onComplete;

    if (m_matchResult.PatternDescription.m_SuperSellReward == GameElementSuper.SuperElementType.None)
    {
      FinishCommand(onComplete);
      return;
    }

    // A caller-chosen cell is replaced when it is missing or holds a flower; the fallback is
    // picked from the matched cells by BasePartLogic.GetRewardCell.
    if (m_cellForReward == null || Common.IsFlowerInCell(m_cellForReward))
    {
      m_cellForReward = BasePartLogic.GetRewardCell(m_matchResult.PattenrMatchResult.MatchedCells, 5);
    }

    // The fallback may also be null or occupied; in either case no super element is made and the
    // command just completes.
    if (m_cellForReward == null || m_cellForReward.IsCellEmpty == false)
    {
      Debug.LogWarning("Can't create SF in none empty cell");
      FinishCommand(m_onComplite);
      return;
    }

    List<CellView> deletedElements = m_matchResult.PattenrMatchResult.MatchedCells.ToList();
    BasePartLogic.SuperCellParams sFCellFlyerData = CreateRewardDescription(deletedElements);
    BasePartLogic.CreateSuperCell(sFCellFlyerData);
    FinishCommand(m_onComplite);
  }

  private BasePartLogic.SuperCellParams CreateRewardDescription(List<CellView> deletedElements)
  {
    BasePartLogic.SuperCellParams superCellParams = new BasePartLogic.SuperCellParams
    {
      Cell = m_cellForReward,
      Type = m_matchResult.PatternDescription.m_SuperSellReward,
      GameElementsRectTransforms = new List<GameElementBaseView>()
    };

    Debug.LogWarning("FIX ME");
    List<TaskBase> tasks = GameControllerBase.TaskManager.AccumulatedTasks;

    // Only tasks still pending in AccumulatedTasks can be claimed; a null list is treated as an
    // ordering error and throws.
    if (tasks == null)
    {
      throw new NullReferenceException("tasks can't be null !!! Check delete elements command ...");
    }

    // Each matched cell is compared with every pending KillGameElementTask by row and column. A
    // hit moves the task's element view into the params and deletes the task, while FlyToTarget
    // kills and tasks without an element stay queued.
    for (int i = 0; i < deletedElements.Count; ++i)
    {
      CellView cellView = deletedElements[i];

      for (int j = 0; j < tasks.Count; ++j)
      {
        KillGameElementTask killView = tasks[j] as KillGameElementTask;

        if (killView == null)
          continue;

        if (killView.GameElement == null)
          continue;

        if (killView.Type == KillGameElementTaskType.FlyToTarget)
          continue;

        CellView.KillEnemyParams killParams = killView.KillParams;

        if (cellView.CellModel.m_row != killParams.Row || cellView.CellModel.m_column != killParams.Column)
          continue;

        superCellParams.GameElementsRectTransforms.Add(killView.GameElement);
        GameControllerBase.TaskManager.RemoveTask(killView.ID);
      }

    }

    return superCellParams;
  }
}
