/*
 * A fire spark super element. It passes 3 and 3 to KillElementsByCross, then runs
 * KillElementsInColumn with 2 twice: once with Column set to killParams.Column - 2 and once with
 * killParams.Column + 2. Kill sends every cell to PrepareToKill, deletes itself with a big
 * explosion and sets Points to 4. GetExplosionArea builds the same cross and column passes through
 * CreateArea for a given cell, then shows the effect there.
 */
using DigitalRuby.Tween;
using UnityEngine;

namespace MatchGame
{
    public class FireSparkView : SuperElementBaseView
    {
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            GameControllerBase.StarBonusController.AddReward(this);
            SetStartKillparams(killParams);
            ClearCellAreaPosition();
            KillElementsByCross(killParams, 3, 3, PrepareToKill);

            var horizontalKillparams = killParams;
            horizontalKillparams.Column = killParams.Column - 2;
            KillElementsInColumn(horizontalKillparams, 2, PrepareToKill);

            horizontalKillparams.Column = killParams.Column + 2;
            KillElementsInColumn(horizontalKillparams, 2, PrepareToKill);
            DeleteSelf(ExplosionEffectType.Big, killParams, GetCellPosition());
            GameControllerBase.ScoreController.Points = 4;
            DeleteElements();
            DeleteSuperCells();
        }

        public override int GetStarBonusPoints()
        {
            return GameConfig.m_fireSparkPoints;
        }

        public override void GetExplosionArea(CellView cell)
        {
            var killParams = new CellView.KillEnemyParams();
            killParams.Column = cell.CellModel.m_column;
            killParams.Row = cell.CellModel.m_row;
            KillElementsByCross(killParams, 3, 3, CreateArea);

            var horizontalKillparams = killParams;
            horizontalKillparams.Column = killParams.Column - 2;
            KillElementsInColumn(horizontalKillparams, 2, CreateArea);

            horizontalKillparams.Column = killParams.Column + 2;
            KillElementsInColumn(horizontalKillparams, 2, CreateArea);
            ShowEffect(cell);
        }
    }
}
