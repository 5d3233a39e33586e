/*
 * Finishes immediately without calling the base Run: Run, unless paused, and ForceStop both notify
 * the task manager and fire OnTaskCompleted.
 */
using MatchGame;

public class ReduceGunTask : BlowUpSuperCellTask
{
    public override void Run()
    {
        if (IsTaskOnPause)
            return;

        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        if (OnTaskCompleted != null)
            OnTaskCompleted();
    }

    public override void ForceStop()
    {
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        if (OnTaskCompleted != null)
            OnTaskCompleted();
    }
}
