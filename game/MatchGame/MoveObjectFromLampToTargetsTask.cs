/*
 * Flies a lamp object to the UI target of the given type. The task marks itself complete and
 * notifies the task manager before any animation starts. It then updates the logic state of the
 * targets, lifts the lamp one level up the hierarchy and plays a fly effect. On arrival, a receive
 * image effect plays at the target and the lamp is destroyed when that effect ends. When the fly
 * ends, the view state of the targets is updated and a sound plays. OnTaskCompleted fires right
 * after the effects are started, not when they finish.
 */
using UnityEngine;

namespace MatchGame
{

public class MoveObjectFromLampToTargetsTask : TaskBase
{
    private FlyEffect m_flyEffect;
    private ImageEffect m_imageEffect;
    private LightStarView m_lampObject;
    private TargetController.TargetType m_targetType;
    private string m_keyForStatistic;

    public MoveObjectFromLampToTargetsTask(LightStarView lampObject, TargetController.TargetType targetType)
    {
        // Construction fails with InvalidOperationException when no target is given, so every
        // instance has a real destination.
        if (targetType == TargetController.TargetType.TargetNone)
            throw new System.InvalidOperationException("Невозможно создать таску полёт рассеяного объекта из лампы к отсутствующей цели.");
        
        m_lampObject = lampObject;
        m_targetType = targetType;
    }

    public override void Run()
    {
        // While paused, Run does nothing.
        if (m_taskOnPause)
            return;

        PlayFlyToTargetEffect();
    }

    public override void ForceStop()
    {
        if(m_flyEffect != null)
            m_flyEffect.Stop(EStopMode.Immediate, null);

        if(m_imageEffect != null)
            m_imageEffect.Stop(EStopMode.Immediate, null);

        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
    }

    private void PlayFlyToTargetEffect()
    {
        // Completion is reported up front, so the task manager moves on while the flight is still
        // animating.
        m_taskCompleted = true;
        GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        
        var target = new GameObjectsFactory.TargetDescription
        {
            m_type = TargetBase.Type.LightStar
        };
        // The key is always built for the LightStar target type, while the flight destination
        // comes from m_targetType. The same key is used for the logic update here and for the view
        // update when the flight ends.
        m_keyForStatistic = GameFieldControllerStatsKeyGenerator.GenerateKey(target);
        GameControllerBase.TargetController.UpdateLogicStateTargets(m_keyForStatistic);

        FlyEffect flyEffect = GameControllerBase.EffectManager.GetEffect<FlyEffect>("FlyEffect-Element");
        m_flyEffect = flyEffect;

        // The lamp is moved under its grandparent and its local scale is reset to one. This is
        // skipped when either the parent or the grandparent is missing.
        if (m_lampObject.transform.parent != null && m_lampObject.transform.parent.parent != null)
        {
            m_lampObject.transform.SetParent(m_lampObject.transform.parent.parent);
            m_lampObject.transform.localScale = Vector3.one;
        }

        flyEffect
            .Configuration(
                (targetRectTransform) =>
                {
                    // This runs when the flight reaches the target rect. The receive effect is
                    // played on that rect.
                    m_imageEffect = GameControllerBase.EffectManager.GetEffect<ImageEffect>("ImageEffect-Element Receive");
                    m_imageEffect.Configurate(new []{targetRectTransform})
                        .Play(null, 
                              () =>
                    {
                            // The lamp is destroyed only after the receive effect completes, so it
                            // stays visible until then.
                            Object.Destroy(m_lampObject.gameObject);
                        });

                },
                (GameControllerBase.TargetController.GetTargetTransform(m_targetType) as RectTransform).position,
                new[] { m_lampObject.transform as RectTransform })
            .Play(null, () =>
            {
                GameControllerBase.TargetController.UpdateViewStateTargets(m_keyForStatistic);
                Adapters.SoundsAdapter.PlaySound("FlyToTargetSound");
            });

        if(OnTaskCompleted != null)
            OnTaskCompleted();
    }
}

}
