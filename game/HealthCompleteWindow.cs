/*
 * Runs the window that confirms lives are restored or infinite, sends enter and close analytics
 * keyed by the current quest, and refreshes its title every frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HealthCompleteWindow : MonoBehaviour
{
	[SerializeField]
    private Game.Windows.UnityGui.UnityUISimpleButton m_CloseButton;

    private string m_QuestId = string.Empty;

    [Tooltip("текст для локализации")]
    public Text title;
    public I2.Loc.Localize InfinityLocalize;

    private void Awake()
    {
        // += adds the analytics handler to whatever the close button already runs; m_QuestId comes
        // from the last OnEnable.
        m_CloseButton.NotFsmAction += () =>
        {
            var questIdData = new Hashtable { { m_QuestId, "close" } };

            questIdData["Lives"] = Game.State.current.energyState.GetCurrentEnergy();
            var healthData = new Hashtable { { "Health", questIdData } };
            Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, healthData);
        }; 
    }

    void OnEnable()
    {
        // No current quest is reported as "endgame".
        var quest = Singleton<Quests.GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;
        if (quest != null)
        {
            m_QuestId = quest.ID;
        }
        else
        {
            m_QuestId = "endgame";
        }


        var questIdData = new Hashtable { { m_QuestId, "enter" } };
        // Infinite lives are sent as -1 on enter.
        var health = Game.State.current.energyState.IsEnergyInfinity ? -1 : Game.State.current.energyState.GetCurrentEnergy();
        questIdData["Lives"] = health;
        var healthData = new Hashtable { { "Health", questIdData } };
        Analytics.SendCityAnalytic(Analytics.CityEventCategory.Button, healthData);
    }

    void Update()
    {
        if (Game.State.player.energyState.IsEnergyInfinity)
        {
            // The infinity term is a format string filled with InfinitySecond; doing this in
            // Update keeps the title in step as that value changes.
            InfinityLocalize.Term = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("infinity_health"), Game.State.player.energyState.InfinitySecond);
            title.text = InfinityLocalize.Term;
        }
        else
        {
            title.text = I2.Loc.LocalizationManager.GetTermTranslation("win_health_restored");
        }
    }
}
