/*
 * Kill awards this element's star bonus, clears a radius-1 cross around its cell, sets
 * ScoreController.Points to 2, then deletes itself and the marked elements. GetExplosionArea walks
 * the same cross with CreateArea instead of PrepareToKill, so it only marks the preview.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static MatchGame.GameObjectsFactory;

namespace MatchGame
{
    public class SmallLightningVView : SuperElementBaseView
    {
        /// <summary>
        /// Same cross-shaped clear as the horizontal lightning.
        /// </summary>
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            GameControllerBase.StarBonusController.AddReward(this);

            SetStartKillparams(killParams);

            ClearCellAreaPosition();
            // Cells in the cross are only marked here; DeleteElements below removes them.
            KillElementsByCross(killParams, 1, 1, PrepareToKill);

            DeleteSelf(ExplosionEffectType.Small, killParams, GetCellPosition());

            GameControllerBase.ScoreController.Points = 2;

            DeleteElements();
            DeleteSuperCells();
        }

        public override int GetStarBonusPoints() {
            return 100;
        }

        /// <summary>
        /// Marks the same cross as Kill, for preview.
        /// </summary>
        public override void GetExplosionArea(CellView cell) {
            // A fresh params object holding only this cell's column and row centres the preview
            // cross on it.
            CellView.KillEnemyParams motherKillparams = new CellView.KillEnemyParams();
            motherKillparams.Column = cell.CellModel.m_column;
            motherKillparams.Row = cell.CellModel.m_row;
            KillElementsByCross(motherKillparams, 1, 1, CreateArea);

            ShowEffect(cell);
        }
    }
}
