/*
 * Shows the current puzzle's scroll as a reward row. The scroll's description and name terms are
 * translated into the two labels, and the background is shown only when hideAmount is false.
 */
using Game.Windows.UnityGui;
using I2.Loc;
using Map.Prizes;
using Quests;
using Standard_Assets.Utils;
using UnityEngine;
using UnityEngine.UI;
public class ChestRewardScroll : RewardParams
{
    public override void SetParam(RewardName Icon, TypeAmount type, int quantity, bool hideAmount = false)
    {
        Puzzle p = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentPuzzle;
        m_timeAmountLabel.text = LocalizationManager.GetTermTranslation(p.Scroll.Description);
        m_amount.text = LocalizationManager.GetTermTranslation(p.Scroll.Name);
        m_background.SetActive (!hideAmount);
    }
}
