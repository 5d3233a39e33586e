/*
 * A language entry on a language-choice popup: each time it is enabled it colors its flag border
 * and label orange if its region code is the current language, blue otherwise. Clicking it makes
 * that code current and hides the popup. An entry with no code removes itself at Start.
 */
using Game.Windows.UnityGui;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsLanguage : MonoBehaviour
{
    [SerializeField] string m_languageRegion;
    [SerializeField] Image m_flagIconBorder, m_flagIcon;
    [SerializeField] UnityUISimpleButton m_languageButton;
    [SerializeField] Text m_languageText;
    [SerializeField] private GameObject m_switchLanguagePopup;

    static Color m_selectedLanguageColor = new Color(251f / 255f, 134f / 255f, 0f);
    static Color m_unselectedLanguageColor = new Color(10f / 255f, 99f / 255f, 173f / 255f);

    void Start()
    {
        if (string.IsNullOrEmpty(m_languageRegion))
        {
            Debug.LogWarning("Отсутствует региональные параметры для языка. Элемент не добавлен на поп-апа выбора языка.");
            Destroy(gameObject);
            return;
        }
        m_languageButton.NotFsmAction = OnLanguageSelected;
    }

    void OnEnable()
    {
        // Colors are set on enable, not on click, so they change when the popup next opens.
        if (LocalizationManager.CurrentLanguageCode == m_languageRegion)
            m_flagIconBorder.color = m_languageText.color = m_selectedLanguageColor;
        else
            m_flagIconBorder.color = m_languageText.color = m_unselectedLanguageColor;
    }

    void OnLanguageSelected()
    {
        LocalizationManager.CurrentLanguageCode = m_languageRegion;
        m_switchLanguagePopup.SetActive(false);
    }
}
