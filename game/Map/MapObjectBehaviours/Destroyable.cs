/*
 * Tracks the demolition of one map object. DestroyObject or ContinueDestroy records start and end
 * times, shows a "Destroy" HUD and deselects the object. Cancel takes the HUD and flag back off.
 * Done, called directly or through FinishNow, cancels first and then removes the object from the
 * map. The map is marked dirty whenever demolition starts or finishes.
 */
using UnityEngine;
using Quests;

namespace Map.MapObjectBehaviours
{
    public class Destroyable : Base {

        /// <summary>
        /// Set by ContinueDestroy and cleared by Cancel; Destroying also requires
        /// mapObject.destroyable to be true.
        /// </summary>
        private bool destroying = false;
        private double startTime = 0;
        private double endTime = 0;
        private bool dontReducePrestige = false;

        public Destroyable(Map map, MapObject mapObject) : base(map, mapObject) {}

        /// <summary>
        /// Only true when the object is marked destroyable and demolition has started.
        /// </summary>
        public bool Destroying()
        {
            return mapObject.destroyable && destroying;
        }
        
        
        public double StartTime
        {
            get { return startTime; }
        }

        public double EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public bool DontReducePrestige
        {
            get { return dontReducePrestige; }
            set { dontReducePrestige = value; }
        }

        public void DestroyObject(bool isForce = false)
        {
            if (isForce)
            {
                // Forced demolition uses zero start and end times.
                ContinueDestroy(0, 0, false);
            }
            else
            {
                // For example, RealTime 100 and a destroy CreateTime of 30 give a start of 100 and
                // an end of 130.
                ContinueDestroy(Game.State.current.RealTime,
                    Game.State.current.RealTime + mapObject.currentLevel.destroyCost.CreateTime, false);
            }
        }

        public void ContinueDestroy(double startTime, double endTime, bool spawnInHouse = true)
        {
            map.Dirty = true;
            destroying = true;
            this.startTime = startTime;
            this.endTime = endTime;

            // The HUD name must match the one Cancel passes to RemoveHUD, or the HUD stays after
            // demolition ends.
            mapObject.CreateHUD("Destroy");
            mapObject.select.UnSelect();
        }

        public void FinishNow()
        {
            // Without this check, a call on an object that is not being demolished, or not
            // destroyable, would still remove it.
            if (Destroying())
            {
                Done();
            }
        }

        public void Cancel()
        {
            mapObject.RemoveHUD("Destroy");
            mapObject.select.UnSelect();
            destroying = false;
        }

        /// <summary>
        /// Finishes demolition: clears the HUD, updates desires, then removes the object from the
        /// list and the map and updates the building count.
        /// </summary>
        public void Done()
        {
            // Cancel runs first so the HUD is gone and the flag is cleared before the object
            // leaves the map.
            Cancel();

            Singleton<GameQuestsSingleton>.Instance.CharacterLocationDesiresManager.UpdateActiveDesires(mapObject);

            map.Dirty = true;
            map.MapObjectsController.mapObjects.Remove(mapObject);
            mapObject.Remove(false);
            map.MapObjectsController.UpdateBuildingsCount(false);
            SoundManager.PlaySFX("map_tree_chopped");
        }
    }
}
