/*
 * Base for game commands. Subclasses do their work in Play and end through FinishCommand, which
 * either hands the callback to TaskManager.ProcessTask or calls it directly, depending on the flag
 * fixed at construction.
 */
using System;

namespace MatchGame
{
  public abstract class BaseCommand
  {
    private readonly bool _isNeedRunTasks;
    public abstract void Play(Action onComplete = null);

    protected BaseCommand(bool isNeedRunTasks)
    {
      _isNeedRunTasks = isNeedRunTasks;
    }

    protected void FinishCommand(Action onComplete = null)
    {
      if (_isNeedRunTasks)
      {
        GameControllerBase.TaskManager.ProcessTask(onComplete);
      }
      else
      {
        if (onComplete != null)
        {
          onComplete();
        }
      }
    }
  }
}
