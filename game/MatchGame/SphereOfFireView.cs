/*
 * A super element whose blast clears a rounded diamond around its cell: a three-line-thick cross
 * reaching four cells out, plus columns two and three cells away that reach three and two rows.
 * Kill runs this shape through PrepareToKill to mark cells for deletion and then queues its own
 * blow-up. GetExplosionArea runs the same shape through CreateArea, which only collects highlight
 * positions and nearby super elements, and then shows the preview.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MatchGame
{
    public class SphereOfFireView : SuperElementBaseView
    {
        
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            GameControllerBase.StarBonusController.AddReward(this);
            SetStartKillparams(killParams);
            
            ClearCellAreaPosition();
            
            // Thickness 3 covers rows r-1..r+1 across columns c-4..c+4 and columns c-1..c+1 across
            // rows r-4..r+4; overlapping cells are deduplicated by PrepareToKill.
            KillElementsByCross(killParams, 4, 3, PrepareToKill);

            var newKillParams = killParams;
            newKillParams.Column = killParams.Column - 2;
            KillElementsInColumn(newKillParams, 3, PrepareToKill);
            newKillParams.Column = killParams.Column - 3;
            KillElementsInColumn(newKillParams, 2, PrepareToKill);
            
            newKillParams.Column = killParams.Column + 2;
            KillElementsInColumn(newKillParams, 3, PrepareToKill);
            newKillParams.Column = killParams.Column + 3;
            KillElementsInColumn(newKillParams, 2, PrepareToKill);
            
            GameControllerBase.ScoreController.Points = 6;
            DeleteSelf(ExplosionEffectType.ExtraBig, killParams, GetCellPosition());
            DeleteElements();
            DeleteSuperCells();
        }
        
        public override int GetStarBonusPoints()
        {
            return 300;
        }
        
        public override void GetExplosionArea(CellView cell)
        {
            
            var killParams = new CellView.KillEnemyParams {Column = cell.CellModel.m_column, Row = cell.CellModel.m_row};

            // Same footprint as Kill, but CreateArea only records positions and chains any
            // unblocked super elements it meets.
            KillElementsByCross(killParams, 4, 3, CreateArea);
            var newKillParams = killParams;
            newKillParams.Column = killParams.Column - 2;
            KillElementsInColumn(newKillParams, 3, CreateArea);
            newKillParams.Column = killParams.Column - 3;
            KillElementsInColumn(newKillParams, 2, CreateArea);
            
            newKillParams.Column = killParams.Column + 2;
            KillElementsInColumn(newKillParams, 3, CreateArea);
            newKillParams.Column = killParams.Column + 3;
            KillElementsInColumn(newKillParams, 2, CreateArea);
            ShowEffect(cell);
        }
    }
}
