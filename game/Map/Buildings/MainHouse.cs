/*
 * Schedules Start to run again when this building's daily prize timer runs out, and resets that
 * timer for new or level-zero houses. An upgrade cancels pending calls and restarts the cycle.
 */
using Game;
using UnityEngine;

namespace Map.Buildings
{
    public class MainHouse : Base
    {
        protected override void Start()
        {
            base.Start();

            if (State.current.isAlien)
            {
                return;
            }

            if (mapObject.currentLevel.level < 1 || mapObject.newCreated)
            {
                State.current.UpdateEventTime("prize-" + mapObject.UniqueIdentifier);
            }

            // While touches are locked it retries after one second instead of waiting for the day
            // timer.
            float time = TouchLocker.Locked()
              ? 1
              : State.current.TimeLeftForNextDay("prize-" + mapObject.UniqueIdentifier);

            if (time != 0)
            {
                Invoke("Start", time);
            }
        }

        public override void OnUpgrade()
        {
            base.OnUpgrade();
            CancelInvoke();
            Start();
        }
    }
}
