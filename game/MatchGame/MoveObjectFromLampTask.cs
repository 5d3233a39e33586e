/*
 * Plays a single star effect that flies from the initiator toward every target's rect. The effect
 * calls back per target, and a countdown waits until all targets have reported. Then a small-star
 * effect is spawned at each target's centre and each target is passed to the placement callback.
 * After that the task manager is notified and OnTaskCompleted runs. ForceStop only halts the star
 * effect immediately.
 */
using System;
using System.Linq;
using UnityEngine;

namespace MatchGame
{
    public class MoveObjectFromLampTask : TaskBase
    {
        private readonly GameElementBaseView m_initiator;
        private readonly GameElementBaseView[] m_targets;
        private readonly RectTransform[] m_targetsRects;
        private readonly Action<GameElementBaseView> m_onStarPlacedOnField;

        private StarEffect m_StarEffect;

        public MoveObjectFromLampTask(GameElementBaseView initiator, GameElementBaseView[] targets, Action<GameElementBaseView> onObjectPlacedOnField = null, Action onTaskCompleted = null)
        {
            m_initiator = initiator;
            m_targets = targets;
            m_onStarPlacedOnField = onObjectPlacedOnField;
            OnTaskCompleted = onTaskCompleted;
            // Rects are cached at construction in the same order as m_targets, so index i refers
            // to the same target in both arrays. A target whose transform is not a RectTransform
            // yields null here.
            m_targetsRects = targets.Select((target) => target.transform as RectTransform).ToArray();
        }
        
        public override void Run()
        {
            // With no initiator the task manager is notified and the completion callback runs
            // straight away.
            if (m_initiator == null)
            {
                GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                if (OnTaskCompleted != null)
                    OnTaskCompleted();
                return;
            }

            var effectsController = GameControllerBase.EffectManager;

            // This countdown is shared by the per-target callbacks. With three targets, the third
            // callback brings it to 0 and triggers the placement loop.
            int count = m_targets.Length;

            m_StarEffect = effectsController.GetEffect<StarEffect>("StarEffect-LampSmallStar")
                .Configuration(m_initiator.transform as RectTransform, 0, 0,
                    (r) =>
                    {
                        count--;

                        if (count <= 0)
                        {
                            for (var i = 0; i < m_targets.Length; i++)
                            {
                                GameControllerBase.EffectController.CreateEffectForSmallStar(m_targetsRects[i].CenterPosition());
                                if (m_onStarPlacedOnField != null)
                                    m_onStarPlacedOnField(m_targets[i]);
                            }
                            
                            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
                            if (OnTaskCompleted != null)
                                OnTaskCompleted();
                        }
                    },
                    (xx,yy,power,isDestroy) => 
                    {
                        
                    }, m_targetsRects);
                    
            m_StarEffect.Play();
            Adapters.SoundsAdapter.PlaySound("CreateSun");
        }

        public override void ForceStop()
        {
            if (m_StarEffect != null)
                m_StarEffect.Stop(EStopMode.Immediate, null);
        }
    }
}
