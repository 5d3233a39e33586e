/*
 * A fire ring super element. Kill records a star bonus reward, runs KillElementsByCross with 2 and
 * 3 through PrepareToKill, deletes itself with a medium explosion and sets Points to 3.
 * GetExplosionArea runs the same cross around a given cell through CreateArea instead, then shows
 * the effect on that cell.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class FireRingView : SuperElementBaseView
    {
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            GameControllerBase.StarBonusController.AddReward(this);
            SetStartKillparams(killParams);
            ClearCellAreaPosition();
            KillElementsByCross(killParams, 2, 3, PrepareToKill);
            DeleteSelf(ExplosionEffectType.Medium, killParams, GetCellPosition());
            GameControllerBase.ScoreController.Points = 3;
            DeleteElements();
            DeleteSuperCells();
        }

        public override int GetStarBonusPoints()
        {
            return GameConfig.m_fireRingPoints;
        }

        public override void GetExplosionArea(CellView cell)
        {
            var killParams = new CellView.KillEnemyParams();
            killParams.Column = cell.CellModel.m_column;
            killParams.Row = cell.CellModel.m_row;
            KillElementsByCross(killParams, 2, 3, CreateArea);
            ShowEffect(cell);
        }
    }
}
