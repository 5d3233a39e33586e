/*
 * Plays a curve-based shake on one element or on two elements, using the curve-move action of a
 * swap effect. With two elements, both move around their midpoint. With one, the curve targets the
 * midpoint between the element and a given position. The settings object is filled in during Run,
 * and completion of the action notifies the task manager. ForceStop stops the action immediately.
 */
using UnityEngine;

namespace MatchGame
{
    public class ShakeGameElementsTask : TaskBase
    {
        private readonly GameElementBaseView m_firstElementView;
        private readonly GameElementBaseView m_secondElementView;
        /// <summary>
        /// In the two-element constructor this stays at Vector3.zero, and Run does not read it on
        /// that path.
        /// </summary>
        private readonly Vector3 m_toPosition;

        private readonly CurveMoveLocalEffectActionSettings m_settings;
        
        private CurveMoveLocalEffectAction m_shakeEffect;

        public ShakeGameElementsTask(GameElementBaseView firstElementView, GameElementBaseView secondElementView, CurveMoveLocalEffectActionSettings settings)
        {
            m_firstElementView = firstElementView;
            m_secondElementView = secondElementView;
            m_settings = settings;
        }

        public ShakeGameElementsTask(GameElementBaseView firstElementView, Vector3 toPosition, CurveMoveLocalEffectActionSettings settings)
        {
            m_firstElementView = firstElementView;
            m_toPosition = toPosition;
            m_settings = settings;
        }
        
        public override void Run()
        {
            Debug.Log(string.Format("Task with id:{0} started", ID));

            if (m_secondElementView != null)
            {
                // These writes go into the settings object supplied by the caller, so that same
                // instance carries these items and this target after Run.
                m_settings.Items = new RectTransform[]{ (RectTransform)m_firstElementView.transform, (RectTransform)m_secondElementView.transform };
                // For elements at (0,0,0) and (2,0,0), the target is (1,0,0).
                m_settings.Target = (m_firstElementView.transform.position + m_secondElementView.transform.position) / 2;
            }
            else
            {
                m_settings.Items = new RectTransform[]{ (RectTransform)m_firstElementView.transform };
                m_settings.Target = (m_firstElementView.transform.position + m_toPosition) / 2;
            }
            
            // A swap effect is requested with a null name, and only its curve-move action is used.
            m_shakeEffect = GameControllerBase.EffectManager.GetEffect<SwapEffect>(null).GetAction<CurveMoveLocalEffectAction>();
            m_shakeEffect.Play(m_settings, OnShakeEffectCompleted);
        }

        private void OnShakeEffectCompleted()
        {
            GameControllerBase.TaskManager.NotifyForCompletedTask(this);
        }

        public override void ForceStop()
        {
            if(m_shakeEffect != null)
                m_shakeEffect.Stop(EStopMode.Immediate);
        }
    }
}
