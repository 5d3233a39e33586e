/*
 * Shows a destruction progress bar. Each UpdateHUD recomputes the total and remaining time from
 * the destroy behaviour's times, then calls Done once the remaining time reaches zero.
 */
using Game.Windows.UnityGui;
using I2.Loc;

namespace Map.MapObjectHUD
{
    public class Destroy : ProgressBar
    {
        public override void UpdateHUD()
        {
            totalTime = (float)(mapObject.destroy.EndTime - mapObject.destroy.StartTime);
            timeLeft = (float)(mapObject.destroy.EndTime - Game.State.current.RealTime);
            base.UpdateHUD();

            if (timeLeft <= 0.0f)
            {
                this.mapObject.destroy.Done();
            }
        }
    }
}
