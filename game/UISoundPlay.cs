/*
 * Plays the sound whose id is in m_CurrentID each time the Button on the same GameObject is
 * clicked; without a Button it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISoundPlay : MonoBehaviour {

    public string m_CurrentID; // тут нужно указать id звука - конкретно кликабельного

    private Button m_button;

    void Start()
    {
        State();
    }

    void State()
    {
        m_button = this.GetComponent<Button>();
        if (m_button)
        {
            m_button.onClick.AddListener(TaskOnClick);
        }
    }

    void TaskOnClick()
    {
        Adapters.SoundsAdapter.PlaySound(m_CurrentID);
    }
}
