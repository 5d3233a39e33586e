/*
 * Keeps an inspector-assigned array of achievement items on a Singleton-derived component.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Windows.UnityGui.Achievements;

namespace Game.Social
{
    public class AchievementsManager : Singleton<AchievementsManager> {

        public AchievementItem[] AchievementItems;
    }
}
