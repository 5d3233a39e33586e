/*
 * Spreads sand when the field has some and none was removed this turn. It then calls onComplete
 * directly, bypassing FinishCommand and TaskManager whatever isNeedRunTasks is.
 */
using System;


namespace MatchGame
{
  public class GenerateSandCommand : BaseCommand
  {
    public GenerateSandCommand(bool isNeedRunTasks) : base(isNeedRunTasks) {}

    public override void Play(Action onComplete = null)
    {
      if(GameControllerBase.SandController.IsHaveSandOnField && !GameControllerBase.SandController.IsRemoveSandInCurrentTurn)
      {
        GameControllerBase.SandController.GenerateSand();
      }
      onComplete?.Invoke();
    }
  }
}
