/// <summary>
/// Upgrades nothing itself: unless paused, Run notifies the task manager and then invokes
/// OnTaskCompleted, in that order, within the same call.
/// </summary>
public class UpgradeGiftTask : MatchGame.KillGameElementTask
{
    public UpgradeGiftTask()
    {
    }

    public override void Run()
    {
        if (m_taskOnPause)
        {
            return;
        }
        
        TaskCompleted();
    }

    private void TaskCompleted()
    {
        MatchGame.GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        if (OnTaskCompleted != null)
        {
            OnTaskCompleted();
        }
    }
}
