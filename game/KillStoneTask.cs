/*
 * Plays the level-down change for a multilevel stone. The constructor captures the stone's current
 * level. Run, unless paused, spawns the level effect at the view's position, redraws the sprite
 * for that level, plays a sound and completes. A view already destroyed skips straight to
 * completion, which sets the flag, raises OnTaskCompleted and notifies the task manager.
 */
using MatchGame;
using UnityEngine;
using Adapters;

/// <summary>
/// Таска на уничтожение камня.
/// </summary>
public class KillStoneTask : KillGameElementTask
{
    GameElementMultilevelStoneView m_StoneView;
    private FlyEffect _flyEffect;

    private GameElementMultilevelStone.StoneLevels m_StoneLevel;
    private readonly string _statisticKey;
    public enum AnimationStoneType
    {
        PlayChangeAnimation,
        None
    }
    AnimationStoneType _type;
    public KillStoneTask(GameElementMultilevelStoneView stoneView)
    {
        // Only this constructor sets the type, so every instance runs the change animation, and
        // the None case in Run is never reached through it.
        _type = AnimationStoneType.PlayChangeAnimation;
        m_StoneView = stoneView;
        _statisticKey = string.Empty;
        m_StoneLevel = m_StoneView.StoneModel.Level;
        DebugParams = m_StoneLevel.ToString() + " | " + m_StoneLevel.ToString();
    }

    public override void Run()
    {
        if (m_taskOnPause)
            return;

        if (m_StoneView == null)
        {
            TaskCompeleted();
            return;
        }

        switch (_type)
        {
            case AnimationStoneType.PlayChangeAnimation:
                PlayChangeAnimation();
                break;
            case AnimationStoneType.None:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public override void ForceStop()
    {
        // This path only notifies the task manager; it neither sets the completed flag nor raises
        // OnTaskCompleted.
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
    }

    private void TaskCompeleted()
    {
        m_taskCompleted = true;
        if (OnTaskCompleted != null)
            OnTaskCompleted();
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
    }

    private void PlayChangeAnimation()
    {
        m_taskCompleted = true;
        if (m_StoneView != null)
        {
          GameControllerBase.EffectController.CreateEffect(m_StoneLevel, m_StoneView.transform.position);
          
          m_StoneView.InitSprite(m_StoneLevel);
        }
        SoundsAdapter.PlaySound("stoneLevelDown");
        TaskCompeleted();
    }
}
