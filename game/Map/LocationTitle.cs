/*
 * Shows a location's localized name on a TextMeshPro label and recentres the label on its parent.
 */
using TMPro;
using UnityEngine;
using I2.Loc;

namespace Map
{
    public class LocationTitle : MonoBehaviour
    {
        [SerializeField]
        TextMeshPro m_TitleLabel;


		public void Init(string locationName)
        {
            m_TitleLabel.text = LocalizationManager.GetTermTranslation(locationName);
            m_TitleLabel.transform.localPosition = Vector3.zero;
        }
    }
}
