/*
 * Component that sets the sprite of its target icon Image; it is used to show a target's effect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
    public class TargetEffect : MonoBehaviour
    {
        [SerializeField] private Image m_targetIcon;

        public void SetSprite(Sprite _sprite)
        {
            m_targetIcon.sprite = _sprite;
        }

        public void Play()
        {
        }

        public void Stop()
        {            
        }
    }
}
