/*
 * Repeats lamp work until none is left. Each pass flies suns if needed, otherwise upgrades lamp
 * levels, then processes the resulting tasks and calls Play again from the callback. Suns are
 * checked first on every pass, and the command finishes only when neither check asks for work.
 */
using System;
using MatchGame;


public class LampUpgradeCommand : BaseCommand
{
  public LampUpgradeCommand(bool isNeedRunTasks) : base(isNeedRunTasks) {}

  public override void Play(Action onComplete = null)
  {
    LampsController lampsContorller = GameControllerBase.LampsController;

    if(lampsContorller.IsNeedFlySuns())
    {
      lampsContorller.FlySuns();
      GameControllerBase.TaskManager.ProcessTask(() =>
                                                 {
                                                   Play(onComplete);
                                                 });
    }
    else if(lampsContorller.IsNeedUpgradeLamp())
    {
      lampsContorller.UpgradeLampLevels();
      GameControllerBase.TaskManager.ProcessTask(() =>
                                                 {
                                                   Play(onComplete);
                                                 });
    }
    else
    {
      FinishCommand(onComplete);
    }
  }
}
