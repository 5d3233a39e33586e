

/*
 * Horizontal big-lightning super element. Kill grants its star bonus, marks cells in a cross
 * pattern plus a row sweep for removal, plays a horizontal explosion, then deletes the marked
 * elements and super cells.
 */
namespace MatchGame
{
    public class BigLightningHView : SuperElementBaseView
    {
        public override void Kill(CellView.KillEnemyParams killParams)
        {
            GameControllerBase.StarBonusController.AddReward(this);
            SetStartKillparams(killParams);
            ClearCellAreaPosition();
            KillElementsByCross(killParams, 1, 2, PrepareToKill);
            KillElementsInRow(killParams, 12, PrepareToKill);
            GameControllerBase.ScoreController.Points = 3;
            DeleteSelf(ExplosionEffectType.Horizontal, killParams, GetCellPosition());
            DeleteElements();
            DeleteSuperCells();
        }

        public override int GetStarBonusPoints()
        {
            return 150;
        }

        /// <summary>
        /// Builds the preview area with the same cross and row arguments as Kill but passes
        /// CreateArea instead of PrepareToKill, so the highlight matches the cells destroyed.
        /// </summary>
        public override void GetExplosionArea(CellView cell)
        {
            CellView.KillEnemyParams kep = new CellView.KillEnemyParams();
            kep.Column = cell.CellModel.m_column;
            kep.Row = cell.CellModel.m_row;
            KillElementsByCross(kep, 1, 2, CreateArea);
            KillElementsInRow(kep, 12, CreateArea);
            ShowEffect(cell);
        }
    }
}
