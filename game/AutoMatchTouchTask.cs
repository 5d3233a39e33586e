/*
 * Plays the auto-match touch effect on one lamp view as a task and tells the task manager it is
 * done when that effect completes; ForceStop does nothing.
 */
using MatchGame;
using UnityEngine;

public class AutoMatchTouchTask : MatchGame.TaskBase
{
    private readonly GameElementLampView m_lampView;

    public AutoMatchTouchTask(GameElementLampView lampView)
    {
        m_lampView = lampView;
    }

    public override void ForceStop()
    {
    }

    public override void Run()
    {
        OnTaskCompleted += () => GameControllerBase.TaskManager.NotifyForCompletedTask(this);

        var effect = GameControllerBase.EffectController.CreateAutoMatchTouchLampEffect(m_lampView);
        effect.OnEffectComplete += OnTaskCompleted;
    }
}
