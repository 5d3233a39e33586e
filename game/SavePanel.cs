/*
 * Saves the current level under a name, either to the server or through local prefs, from a panel
 * placed above its sibling UI. ActivatePanel must run first: it picks the target and fills in a
 * default name, which LevelName may replace before Savelevel uses it.
 */
using Prefs = Game.Prefs;
using UnityEngine;
using UnityEngine.UI;

public class SavePanel : Singleton<SavePanel>
{
    [SerializeField]
    private InputField _inputField;
    [SerializeField]
    private GameObject panel;
    private bool isServer;

    private string level = string.Empty;

    public void Savelevel()
    {
        // An empty name returns early and leaves the panel open.
        if (string.IsNullOrEmpty(level))
            return;

        if (isServer)
        {
            Game.State.player.SaveLevelToServer(level);
        }
        else
        {
            Prefs.SetNumLevel(level);
            Game.State.player.SaveGameState(true);
        }
        panel.SetActive(false);
        // Goes back to the local save mode once a save is done.
        isServer = false;
    }

    public void ActivatePanel(bool _isServer)
    {
        isServer = _isServer;

        // As the last sibling, the panel draws above the other UI under the same parent.
        transform.SetAsLastSibling();
        panel.SetActive(true);
        // Default name, e.g. level 12 on map version 3 gives "lvl12_3_".
        level = string.Format("lvl{0}_{1}_", Game.State.current.Level, Map.Map.Instance.m_MapVersion);
        _inputField.text = level;
    }

    public void LevelName(string text)
    {
        _inputField.text = text;
        level = _inputField.text;
    }
}
