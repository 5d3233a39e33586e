using I2.Loc;
using Map;
using UnityEngine;
using UnityEngine.UI;

namespace Map.UnityGui
{
    /// <summary>
    /// Class that controlls element of map.
    /// Shows the selected location info.
    /// </summary>
    public class LocationInfoUUI : MonoBehaviour
    {
        [Tooltip("Shows location name on window.")]
        [SerializeField]
        Localize Title;
        [Tooltip("Shows location description on window.")]
        [SerializeField]
        Localize Description;
        [Tooltip("Shows location icon on window.")]
        [SerializeField]
        Image m_IconUgui;

        #region State
        DarknessPart m_Location;
        #endregion

        /// <summary>
        /// Initializes the view by the selected location params.
        /// </summary>
        void OnEnable()
        {
            // Assumes the map has a selected location whenever this panel is enabled; a null
            // selection fails on the next line.
            m_Location = Map.Instance.m_SelectedLocation;

            m_IconUgui.sprite = Resources.Load<Sprite>(m_Location.IconName);
            m_IconUgui.SetNativeSize();
            m_IconUgui.transform.localScale = m_Location.IconScale * Vector3.one;
            // Shift is added to the current position and removed again on disable.
            m_IconUgui.transform.localPosition += new Vector3(m_Location.IconShiftPosition.x, m_Location.IconShiftPosition.y);

            Title.SetTerm(m_Location.NameTerm);
            Description.SetTerm(m_Location.DescriptionTerm);
        }

        void OnDisable()
        {
            // Cleared on disable so a later open never briefly shows the previous location's icon
            // and text.
            m_IconUgui.sprite = null;
            m_IconUgui.transform.localPosition -= new Vector3(m_Location.IconShiftPosition.x, m_Location.IconShiftPosition.y);

            Title.gameObject.GetComponent<Text>().text = "[None title]";
            Description.gameObject.GetComponent<Text>().text =
                LocalizationManager.GetTermTranslation("alert_no_description");
        }
    }
}
