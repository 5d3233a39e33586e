/*
 * Animates one element onto another element or onto a free position with a SwapEffect, and reports
 * completion to the task manager when the effect's completion callback runs. Each constructor
 * fixes the mode, and Run picks the effect configuration from it.
 */
using UnityEngine;

namespace MatchGame
{
    public class SwapGameElementsTask : TaskBase
    {
        private GameElementBaseView m_fromGameObject;
        private GameElementBaseView m_toGameObject;
        private Vector2 m_toPosition;
        private SwapEffect m_swapEffect;

        private SwapGameElementsTaskType m_currentTaskType;

        public SwapGameElementsTask(GameElementBaseView fromElementView, GameElementBaseView toElementView)
        {
            m_currentTaskType = SwapGameElementsTaskType.SwapWithElement;
            m_fromGameObject = fromElementView;
            m_toGameObject = toElementView;
        }

        public SwapGameElementsTask(GameElementBaseView fromElementView, Vector3 toPosition)
        {
            m_currentTaskType = SwapGameElementsTaskType.SwapWithEmpty;
            m_fromGameObject = fromElementView;
            // The Vector3 argument is stored in a Vector2 field, so its z component is dropped.
            m_toPosition = toPosition;
        }
        
        public override void Run()
        {
            Debug.Log(string.Format("Task with id:{0} started", ID));
            
            // The effect is fetched on each Run, and ForceStop can stop it only after Run has
            // stored it here.
            m_swapEffect = GameControllerBase.EffectManager.GetEffect<SwapEffect>(null);

            switch (m_currentTaskType)
            {
                case SwapGameElementsTaskType.SwapWithEmpty:
                    m_swapEffect.Configuration(m_fromGameObject.transform as RectTransform, m_toPosition)
                        .Play(null, ()=>{ GameControllerBase.TaskManager.NotifyForCompletedTask(this); });
                    break;
                case SwapGameElementsTaskType.SwapWithElement:
                    // The target element's transform is used as the destination, in one-way mode.
                    m_swapEffect.Configuration(m_fromGameObject.transform as RectTransform,
                            m_toGameObject.transform as RectTransform, SwapType.OneWay)
                        .Play(null, () => { GameControllerBase.TaskManager.NotifyForCompletedTask(this); });
                    break;
                default:
                    // This is reached only if the mode holds a value that neither constructor
                    // sets.
                    throw new System.NullReferenceException("Неверный тип таска на свап элементов.");
            }

            // The sound starts together with the effect, not when it ends.
            Adapters.SoundsAdapter.PlaySound("SwapGameElementSound");
        }

        public override void ForceStop()
        {
            if (m_swapEffect != null)
            {
                m_swapEffect.Stop(EStopMode.Immediate, null);
            }
        }
    }
}
