/*
 * Drives a popup that shows a "+N" decoration count, holds a root transform for an icon, and plays
 * its show and hide animations through animator triggers. Callers fill the icon root themselves,
 * using ClearOldIcon first to remove earlier icons.
 */
using TMPro;
using UnityEngine;

namespace Game
{
    public class PopupBuildDecoration : MonoBehaviour
    {
        [SerializeField, Tooltip("Decoration count")]
        private TextMeshPro _textCount;
        
        [SerializeField, Tooltip("Root for create icon")]
        private Transform _rootIcon;

        [SerializeField]
        private SpriteRenderer _background;
        
        [SerializeField, Tooltip("Animator for show and hide popup")]
        private Animator _popupAnimator;
        
        /// <summary>
        /// Trigger ids are hashed once and shared by all instances, so Show and Hide avoid string
        /// lookups.
        /// </summary>
        private static readonly int PopIn = Animator.StringToHash("pop_in");
        private static readonly int PopOut = Animator.StringToHash("pop_out");
        
        public int SetCount
        {
            // A value of 3 displays "+3".
            set { _textCount.text = string.Format("+{0}", value); }
        }

        public Transform IconTransform => _rootIcon;

        public SpriteRenderer Background => _background;

        public void Show()
        {
            _popupAnimator.SetTrigger(PopIn);
        }

        public void Hide()
        {
            _popupAnimator.SetTrigger(PopOut);
        }

        public void ClearOldIcon()
        {
            // Destroy is deferred to the end of the frame, so childCount and child indices stay
            // the same while this loop runs and every child is reached.
            for (var i = 0; i < _rootIcon.childCount; ++i)
            {
                Destroy(_rootIcon.GetChild(i).gameObject);
            }
        }
    }
}
