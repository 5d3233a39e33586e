/*
 * Makes elements fall and refills the field. It calls Regenerate, then repeats passes of straight
 * drops, generator spawns, portal teleports and diagonal slides until a full pass needs no
 * restart. It then hands the accumulated tasks to TaskManager and calls StartFall again from the
 * callback, stopping only when no tasks are pending and CheckCatchers returns false.
 * excludeDroppedDownElements is shared by every pass of one StartFall call and starts empty on
 * each new call.
 */
using System;
using System.Collections.Generic;
using MatchGame;


public class FallElementsCommand : BaseCommand
{
  public FallElementsCommand(bool isNeedRunTasks = true) : base(isNeedRunTasks) {}

  public override void Play(Action onComplete = null)
  {
    GameControllerBase.GeneratorController.Regenerate();

    StartFall(onComplete);
  }

  private void StartFall(Action onComplete)
  {
    HashSet<CellView> excludeDroppedDownElements = new HashSet<CellView>();

    while(true)
    {
      HashSet<CellView> addedDroppedDownElements = new HashSet<CellView>();
      GameElementMove.AllDropDown(
          ref excludeDroppedDownElements,
          ref addedDroppedDownElements);

      GameControllerBase.GeneratorController.GenerateForOneStep(ref excludeDroppedDownElements,
                                                                ref addedDroppedDownElements);

      // Count is taken before the portal check, so any growth afterwards shows that teleports
      // added elements, which then need another drop and spawn round.
      int count = addedDroppedDownElements.Count;

      GameControllerBase.PortalsController
                        .CheckPortals(PortalsController.TeleportDirection.FromInToOut,
                                      ref excludeDroppedDownElements,
                                      ref addedDroppedDownElements);

      excludeDroppedDownElements.UnionWith(addedDroppedDownElements);
      if(addedDroppedDownElements.Count > count)
      {
        AddAdditionalDropDownFromAllSources(ref excludeDroppedDownElements, ref addedDroppedDownElements);
      }

      excludeDroppedDownElements.UnionWith(addedDroppedDownElements);
      // Every element added so far in this pass gets its column blocked before diagonal slides are
      // tried.
      BlockRowForAllDroppedDownElements(ref excludeDroppedDownElements, ref addedDroppedDownElements);

      count = addedDroppedDownElements.Count;
      GameElementMove.DropLeftRightStates currentResult = GameElementMove.AllDropLeftRightDown(
          ref excludeDroppedDownElements,
          ref addedDroppedDownElements,
          GameElementMove.FindCandidateResult.CandidateType.Down_Left);
      // NeedDropDown restarts the pass with a fresh added set but the same exclude set, so
      // straight drops run again before any right-side slide.
      if(currentResult == GameElementMove.DropLeftRightStates.NeedDropDown)
      {
        continue;
      }

      if(addedDroppedDownElements.Count > count)
      {
        excludeDroppedDownElements.UnionWith(addedDroppedDownElements);
        AddAdditionalDropDownFromAllSources(ref excludeDroppedDownElements, ref addedDroppedDownElements);
      }

      count = addedDroppedDownElements.Count;
      currentResult = GameElementMove.AllDropLeftRightDown(
          ref excludeDroppedDownElements,
          ref addedDroppedDownElements,
          GameElementMove.FindCandidateResult.CandidateType.Down_Right);
      if(currentResult == GameElementMove.DropLeftRightStates.NeedDropDown)
      {
        continue;
      }

      if(addedDroppedDownElements.Count > count)
      {
        excludeDroppedDownElements.UnionWith(addedDroppedDownElements);
        AddAdditionalDropDownFromAllSources(ref excludeDroppedDownElements, ref addedDroppedDownElements);
      }

      // A pass reaches here only when neither diagonal direction asked for a restart.
      break;
    }

    // With no pending tasks, only catchers can extend the fall; otherwise the tasks are processed
    // first and the whole fall runs again from their callback.
    if(GameControllerBase.TaskManager.IsAccumulatedTaskListEmpty())
    {
      if(GameControllerBase.CatchersController.CheckCatchers())
      {
        GameControllerBase.TaskManager.ProcessTask(() =>
                                                   {
                                                     StartFall(onComplete);
                                                   });
      }
      else
      {
        FinishCommand(onComplete);
      }
    }
    else
    {
      GameControllerBase.TaskManager.ProcessTask(() =>
                                                 {
                                                   StartFall(onComplete);
                                                 });
    }
  }

  private void BlockRowForAllDroppedDownElements(
      ref HashSet<CellView> excludeList,
      ref HashSet<CellView> addedElements)
  {
    foreach (var cell in addedElements)
    {
      GameElementMove.BlockColumn(cell, ref excludeList);
    }
  }

  /// <summary>
  /// Extra straight-drop and spawn round, used when portals or diagonal slides added elements.
  /// </summary>
  private void AddAdditionalDropDownFromAllSources(ref HashSet<CellView> excludeList,
                                                   ref HashSet<CellView> addedElements)
  {
    GameElementMove.AllDropDown(ref excludeList, ref addedElements);
    GameControllerBase.GeneratorController.GenerateForOneStep(ref excludeList, ref addedElements);
  }
}
