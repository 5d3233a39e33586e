/*
 * Destroys a fence in one synchronous pass when run and not paused. It records a destroy
 * statistic, spawns a fence effect at the fence's local position using the model's orientation,
 * destroys the fence object, plays a sound and completes. Completion notifies the task manager
 * first and then raises OnTaskCompleted. ForceStop takes the same completion path without the
 * effect.
 */
using MatchGame;
using UnityEngine;
using Adapters;

/// <summary>
/// Таска, отвечающая за уничтожение забора.<br/>
///
/// И выполнение анимации разрушения.
/// </summary>
public class KillFenceTask : TaskBase
{
    readonly FenceView m_FenceView;

    public KillFenceTask(FenceView FenceView)
    {
        m_FenceView = FenceView;
        DebugParams = FenceView.ToString();
    }

    public override void Run()
    {
        if (m_taskOnPause)
            return;

        KillFenceAnimation();
    }

    public override void ForceStop()
    {
        TaskCompeleted();
    }

    private void KillFenceAnimation()
    {
        GameControllerBase.GameFieldController.Stats.AddDestroyStat("DestroyFence");
        GameControllerBase.EffectController.CreateFenceEffect(m_FenceView.transform.localPosition, m_FenceView.FenceModel.GetOrientation());

        GameObject.Destroy(m_FenceView.gameObject);
        SoundsAdapter.PlaySound("DestroyChain");
        TaskCompeleted();
    }

    private void TaskCompeleted()
    {
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);

        if (OnTaskCompleted != null)
            OnTaskCompleted();
    }
}
