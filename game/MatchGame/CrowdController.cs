/*
 * Counts the crowd elements still alive and can kill all of them at once. AddCrowdCount raises the
 * counter and AddRemovedCrowd lowers it. The crowd counts as beaten only at exactly zero.
 */
using MatchGame;
using UnityEngine;

namespace MatchGame
{
    public class CrowdController : MonoBehaviour
    {
        private int _numberInTheCrowd;

        public bool IsAllCrowdsKilled
        {
            get { return _numberInTheCrowd == 0; }
        }

        public void AddRemovedCrowd()
        {
            _numberInTheCrowd--;
        }
        public void AddCrowdCount()
        {
            _numberInTheCrowd++;
        }

        public static void KIllAllCrowd(CellView.KillEnemyParams killEnemyParams)
        {
            // Visits every field cell; this static kill does not change any counter.
            GameControllerBase.GameFieldController.CreatePassageAcrossField((cell, row, column) =>
            {
                if (!Common.IsCrowdElementInCell(cell))
                {
                    return;
                }

                // Kill runs on the view before the cell lets go of it.
                cell.ElementView.Kill(killEnemyParams);
                cell.ElementView = null;
            });
        }
        
        public void Clear()
        {
            _numberInTheCrowd = 0;
        }
    }
}
