/*
 * Frees bears when BearsController reports any. In that case the resulting tasks are processed
 * before finishing, so with isNeedRunTasks true ProcessTask is reached twice.
 */
using System;
using MatchGame;


public class FreeBearCommand : BaseCommand
{
  private Action m_onActionIsHaveFreeBears;
  public FreeBearCommand(bool isNeedRunTasks = true):base(isNeedRunTasks){}

  public override void Play(Action onComplete = null)
  {
    if(GameControllerBase.BearsController.CheckFreeBears())
    {
      GameControllerBase.TaskManager.ProcessTask(() =>
      {
        FinishCommand(onComplete);
      });
    }
    else
    {
      FinishCommand(onComplete);
    }
  }
}
