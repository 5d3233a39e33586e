/*
 * Feeds the progress bar from the object's upgrade start, end and current real time, and calls
 * Done when no time remains.
 */
using Game;
using UnityEngine;

namespace Map.MapObjectHUD
{
    /// <summary>
    /// Полоска строительства\прокачки
    /// </summary>
    public class Upgrade : ProgressBar
	{
        #region Base

		public override void UpdateHUD()
		{
            totalTime = (float)(mapObject.upgrade.EndTime - mapObject.upgrade.StartTime);
            timeLeft = (float)(mapObject.upgrade.EndTime - State.current.RealTime);

            base.UpdateHUD();

            if (timeLeft <= 0)
            {
                mapObject.upgrade.Done();
            }
		}

        #endregion
	}
}
