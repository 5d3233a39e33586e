/*
 * Plays a downward arrow effect over the catcher's background when its description has a bottom
 * catcher, and stops it at once when the object is destroyed. The effect comes from the shared
 * effect manager by name, so nothing plays when no game controller instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class CatcherView : MonoBehaviour
    {
        [SerializeField] private Image m_Background;

        private ArrowEffect m_arrowEffect;
        public GameObjectsFactory.CatcherDescription m_CatcherDescr;
        public void Start()
        {
            if (m_CatcherDescr.m_HasBottomCatcher)
            {
                PlayArrowEffect();
            }
        }

        protected virtual void PlayArrowEffect()
        {
            if (GameControllerBase.Instance == null)
            {
                return;
            }

            m_arrowEffect = GameControllerBase.EffectManager.GetEffect<ArrowEffect>("ArrowEffect-Down");
            m_arrowEffect.Configuration(Vector3.down, new[] {m_Background.rectTransform}).Play(null, null);
        }

        private void OnDestroy()
        {
            if (m_arrowEffect != null)
            {
                m_arrowEffect.Stop(EStopMode.Immediate, null);
            }
        }
    }
}
