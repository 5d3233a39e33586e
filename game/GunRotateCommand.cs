/*
 * Rotates the guns through GunController, then completes via FinishCommand.
 */
using System;
using MatchGame;


public class GunRotateCommand : BaseCommand
{
  public GunRotateCommand(bool isNeedRunTasks) : base(isNeedRunTasks) {}

  public override void Play(Action onComplete = null)
  {
    GameControllerBase.GunController.RotateGuns();
    FinishCommand(onComplete);
  }
}
