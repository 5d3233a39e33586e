/*
 * Shows one level target. Init builds the target's prefab under m_root, fills in icon, description
 * and counts, and subscribes to the target's count and completion events. Each count update plays
 * the prefab's TargetEffect and refreshes the progress and remaining texts. Completion hides the
 * progress text and shows the check mark. Calling Init again destroys the previous prefab first.
 */
using MatchGame;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
	public class TargetUIFormatter : MonoBehaviour
	{
		[Header("Type of target")]
		[SerializeField] TargetController.TargetType m_targetType;

		[Header("Small Icon")]
		[SerializeField] Image m_smallIcon;

		[Header("Small Description")]
		[SerializeField] Text m_smallDescription;

		[Header("target complete check mark")]
		[SerializeField] Image m_completeImg;

		[Header("Shows simple progress c/q")]
		[SerializeField] Text m_progressText;
        [SerializeField] Text m_progressTextTotalAmount;
        [SerializeField] Text m_progressTextLeftAmount;
        
		TargetBase 		m_target;
        GameObject pref;
        [Tooltip("root for target prefab")]
        public RectTransform m_root;

        public TargetBase TargetBase
        {
            get { return m_target; }
        }

        [Tooltip("target effect")]
        TargetEffect _effect;
		public void Init(TargetBase target)
		{
			if(target == null)
				throw new System.NullReferenceException("Target for formatter is null.");

            // A repeated Init destroys the prefab built for the earlier target before building the
            // new one.
            if(m_target!=null)
            {
                Destroy(pref);
                pref = null;
            }
            
			m_target = target;
            if(m_root != null)
            {
                pref = Instantiate(target.Pref, m_root);
                _effect = pref.GetComponent<TargetEffect>();
            }

            // _effect is assigned only when a prefab was built under m_root; it is that prefab's
            // TargetEffect component.
            if(pref != null && m_target.IconSmall != null)
			    _effect.SetSprite(m_target.IconSmall);

			if(m_smallDescription != null)
                m_smallDescription.text = m_target.SmallDescription;

            if(m_progressText != null)
            {
                m_progressText.text = m_target.Progress;
                // UpdateText is subscribed only when m_progressText exists, because it writes that
                // text without a null check.
                m_target.OnUpdateCount += UpdateText;
            }

		    if(m_progressTextTotalAmount != null)
		    {
		        m_progressTextTotalAmount.text = m_target.Quantity.ToString();
		    }

		    if(m_progressTextLeftAmount != null)
		    {
		        // The remaining count is Quantity minus CountView; a target of 20 with 5 counted
		        // shows 15.
		        m_progressTextLeftAmount.text = (m_target.Quantity - m_target.CountView).ToString();
            }
            
			if(m_progressText != null)
				m_progressText.gameObject.SetActive(true);

			if(m_completeImg != null)
				m_completeImg.gameObject.SetActive(false);

			// Complete is subscribed for every target, since it checks both of its fields for
			// null.
			m_target.OnTargetComplete += Complete;
		}

		public void UpdateText()
		{
            if(_effect!=null)
                _effect.Play();
            m_progressText.text = m_target.Progress;
            if(m_progressTextLeftAmount != null)
                m_progressTextLeftAmount.text = (m_target.Quantity - m_target.CountView).ToString();
        }

		public void Complete()
		{
			if(m_progressText != null)
				m_progressText.gameObject.SetActive(false);

			if(m_completeImg != null)
				m_completeImg.gameObject.SetActive(true);
		}

		public void Clear()
		{
            // Only the prefab is destroyed; the texts and event subscriptions stay as they are.
            Destroy(pref);
        }
	}
}
