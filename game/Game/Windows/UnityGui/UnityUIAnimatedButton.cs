/*
 * Adds to the simple button an animator component fetched lazily from the same GameObject.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Game.Windows.UnityGui
{
    /// <summary>
    /// Интерактивная кнопка, оснащена встроенным компонентом анимации.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class UnityUIAnimatedButton : UnityUISimpleButton
    {
        private IUnityUIButtonAnimator m_Animator;

        public IUnityUIButtonAnimator Animator
        {
            get {
                // If no animator component exists, the field stays null and the lookup repeats on
                // the next access.
                if (m_Animator == null)
                    m_Animator = GetComponent<IUnityUIButtonAnimator>();

                return m_Animator;
            }
        }
    }
}
