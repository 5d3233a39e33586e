/*
 * Static handlers for the match-3 settings button: the click opens "ExitWindow" only while
 * MatchLogic is not active, and OffSettingWindow hides that same window again.
 */
using MatchGame;
using UnityEngine;
using Game;
using Game.Windows.UnityGui;

namespace Adapters
{
    public class Match3PlayerAdapter
    {
        public Match3PlayerAdapter()
        {

        }

        public static void OnSettingsButtonClick()
        {
            if (MatchLogic.Instance.IsActive)
            {
                return;
            }
            DialogsManager.GetWindowFSMUnityUI("ExitWindow", string.Empty).Show(0.43f);
        }

        public static void OffSettingWindow()
        {
            DialogsManager.GetWindowFSMUnityUI("ExitWindow", string.Empty).Hide(false, true);

        }
    }
}
