/*
 * Removes a chain blocker from the field in one synchronous step when run and not paused. It
 * spawns the chain's effect, unregisters the chain from the chain controller, destroys its game
 * object and finishes. Finishing notifies the task manager, raises OnTaskCompleted, asks the
 * recycle controller to drop the chain view at the kill cell and plays the chain sound. ForceStop
 * takes the same finishing path without the effect.
 */
using MatchGame;
using UnityEngine;
using Adapters;

/// <summary>
/// Таска на убийство цепи
/// </summary>
public class KillChainTask : TaskBase
{
    readonly ChainView m_chainView;
    readonly CellView.KillEnemyParams m_killParams;

    public KillChainTask(ChainView chainView, CellView.KillEnemyParams killParams)
    {
        m_chainView = chainView;
        m_killParams = killParams;
    }

    public override void Run()
    {
        if (m_taskOnPause)
            return;

        KillChainAnimation();
    }

    public override void ForceStop()
    {
        TaskCompeleted();
    }

    private void KillChainAnimation()
    {
        GameControllerBase.EffectController.CreateEffect(m_chainView);
        GameControllerBase.BlockerController.ChainController.RemoveChain(m_chainView);
        GameObject.Destroy(m_chainView.gameObject);
        TaskCompeleted();
    }

    private void TaskCompeleted()
    {
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);

        if (OnTaskCompleted != null)
            OnTaskCompleted();

        GameControllerBase.RecycleController.TryRemoveView<ChainView>(m_killParams.Row, m_killParams.Column);
        SoundsAdapter.PlaySound("DestroyChain");
    }
}
