/*
 * Each time the window is enabled, creates one item view for every achievement from the
 * achievements manager and assigns that achievement to the view's AchievementsItemUnityUI
 * component.
 */
using UnityEngine;
using Game;
using Game.Social;

namespace Game.Windows.UnityGui.Achievements
{
    public class AchievementsUnityUI : WindowUnityUI
    {
        private void OnEnable()
        {
            foreach (var item in AchievementsManager.Instance.AchievementItems)
            {
                var achievementItemObject = CreateItem();
                var achievementItem = achievementItemObject.GetComponent<AchievementsItemUnityUI>();
                achievementItem.Item = item;
            }
        }
    }
}
