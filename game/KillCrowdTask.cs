/*
 * Removes a crow element. When not paused, Run raises OnTaskStart, flags the view as being killed,
 * spawns the kill-level crow effect at the view's position and destroys the view straight away.
 * The task does not finish inside Run. It completes when the effect raises OnEffectComplete, which
 * sets the completed flag, raises OnTaskCompleted and notifies the task manager.
 */
using MatchGame;
using UnityEngine;
using Adapters;

/// <summary>
/// Задача на убийство Вороны
/// </summary>
public class KillCrowdTask : KillGameElementTask
{
    private readonly GameElementCrowdView _elementCrowdView;

    public KillCrowdTask(GameElementCrowdView crowdViewView)
    {
        _elementCrowdView = crowdViewView;
    }
    public override void Run()
    {
        if (m_taskOnPause)
            return;

        if (OnTaskStart != null)
            OnTaskStart();
        _elementCrowdView.IsStartKillAnimation = true;

        var effect = GameControllerBase.EffectController.CreateCrowEffect(_elementCrowdView.transform.position, GameElementCrowd.CrowdLevels.Level_Kill);
     
        GameObject.Destroy(_elementCrowdView.gameObject);
                
        effect.OnEffectComplete += TaskComplete;
        SoundsAdapter.PlaySound("GraniteLevelDown");
    }

    public override void ForceStop()
    {     
        TaskComplete();
    }

    private void TaskComplete()
    {
        m_taskCompleted = true;
        if (OnTaskCompleted != null)
            OnTaskCompleted();
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
    }
}
