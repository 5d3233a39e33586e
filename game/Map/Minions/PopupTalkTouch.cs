/*
 * Talk bubble above a minion that shows a phrase. A tap is ignored only during a special-citizen
 * scene; otherwise it silences the current phrase and runs the callback.
 */
using TMPro;
using UnityEngine;

namespace Map.Minions
{
    public class PopupTalkTouch : PopupTouch
    {
        public GameObject m_CloudAnimationGO;
        public TextMeshPro m_Phrase;

        private Animator m_Animator;
        /// <summary>
        /// The Animator is looked up on the cloud object on the first read and cached after that.
        /// </summary>
        public Animator Animator
        {
            get
            {
                if (m_Animator == null)
                    m_Animator = m_CloudAnimationGO.GetComponent<Animator>();

                return m_Animator;
            }
        }

        public override void OnClick()
        {
            if (Singleton<SpecialCitizensController>.Instance.IsPlaying)
                return;
            
            Singleton<CharacterPhrasesManager>.Instance.ForceShutUp();
            if(clickCallback != null)
                clickCallback();
        }
    }
}
