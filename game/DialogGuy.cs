/*
 * Shows the speaker of a dialog. Initialize stores the citizen, loads its portrait from Resources
 * at Characters/<enum name> and looks up its localized name with the enum name as the term.
 * ResetState returns everything to None and empty.
 */
using Quests;
using UnityEngine;
using UnityEngine.UI;

public class DialogGuy : MonoBehaviour
{
    [SerializeField]
    Image m_Icon;

    [SerializeField]
    Text m_GuyName;

    [SerializeField]
    Animator m_animator;

    CitizenName m_Citizen = CitizenName.None;

    public CitizenName CitizenName
    {
        get
        {
            return m_Citizen;
        }
    }

    public Animator Animator
    {
        get
        {
            return m_animator;
        }
    }

    public void Initialize(CitizenName citizenName)
    {
        m_Citizen = citizenName;
        m_Icon.sprite = Resources.Load<Sprite>(string.Format("Characters/{0}", citizenName.ToString()));
        m_GuyName.text = I2.Loc.LocalizationManager.GetTermTranslation(citizenName.ToString());
    }

    public void ResetState()
    {
        m_Citizen = CitizenName.None;
        m_Icon.sprite = null;
        m_GuyName.text = string.Empty;
    }
}
