/*
 * Wires the exit button of the match-3 leave warning so that leaving costs one energy and then
 * returns the player to the town.
 */
using MatchGame;
using UnityEngine;

namespace Game.Windows.UnityGui
{
    public class Match3LeaveWarningWindow : MonoBehaviour
    {
        [SerializeField] private UnityUISimpleButton m_ExitMatch3Button;

        private void Awake()
        {
            m_ExitMatch3Button.NotFsmAction = () =>
            {
                GameController.Instance.DecrementPlayerEnergy();
                GameController.Instance.OnBackToTownClick();
            };
        }
    }
}
