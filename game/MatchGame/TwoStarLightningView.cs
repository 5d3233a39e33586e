/*
 * A blast for two linked bonus stars. Initialize must first receive both star views. Kill then
 * queues a task that combines and blows up the two stars, prepares every cell of a fixed 9×12 grid
 * for killing, clears the cell area and locks both star models. It ends by deleting elements and
 * super cells. Start and Kill both throw InvalidOperationException if Initialize never stored both
 * stars.
 */
using System;
using UnityEngine;

namespace MatchGame
{
    /// <summary>
    /// Взрыв от связнной бонус-звезды.
    /// </summary>
    public class TwoStarLightningView : SuperElementBaseView
    {
        private BonusStarElementView m_firstStar;

        private BonusStarElementView m_secondStar;

        private bool m_isInitialize;

        public void Initialize(BonusStarElementView firstStar, BonusStarElementView secondStar)
        {
            // If either star is null, Initialize returns without setting the flag, so the later
            // Start or Kill throws.
            if (firstStar == null || secondStar == null)
            {
                return;
            }

            this.m_firstStar = firstStar;
            this.m_secondStar = secondStar;
            this.m_isInitialize = true;
        }

        public override void Kill(CellView.KillEnemyParams killParams)
        {
            this.CheckInit();

            var combineTask = new CombineAndBlowUpTwoBonusStarsTask(this.m_firstStar, this.m_secondStar);
            GameControllerBase.TaskManager.AddTask(combineTask, false);

            // The bounds are fixed at rows 0–8 and columns 0–11, whatever the actual field size.
            for (var row = 0; row < 9; row++)
            {
                for (var column = 0; column < 12; column++)
                {
                    this.PrepareToKill(row, column, killParams.VisualState);
                }
            }

            this.ClearCellAreaPosition();

            // Both casts require the star views' models to be GameElementBonusStar; any other type
            // throws InvalidCastException.
            var firstBonus = (GameElementBonusStar)this.m_firstStar.ElementModel;
            var secondBonus = (GameElementBonusStar)this.m_secondStar.ElementModel;
            firstBonus.Lock();
            secondBonus.Lock();

            this.DeleteElements();
            this.DeleteSuperCells();
        }

        private void Start()
        {
            this.CheckInit();
        }

        private void CheckInit()
        {
            if (!this.m_isInitialize)
            {
                throw new InvalidOperationException("Object initialization is required");
            }
        }

        /// <summary> фиксированное число очков тому кто сожрал. </summary>
        /// <returns> число очков фиксированное в ноль. </returns>
        public override int GetStarBonusPoints()
        {
            return 0;
        }
    }
}
