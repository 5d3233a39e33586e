/*
 * Plays a scroll reward on the map. Run starts a coroutine on the Map singleton. The coroutine
 * squeezes the reward window toward the world position of the given cell, then spawns a
 * "scrollreward" prize at that same point. After that it invokes callback and then Prizecomplete,
 * skipping either one if it is null.
 */
namespace Game.Cutscenes
{
    using Map;
    using System;
    using System.Collections;

    public class DropDecorationScrollScene : AbstractRewardScene
    {
        public static void Run(Quests.BuildingDescription buildingDescription, int scrollAmount, int scrollPositionX, int scrollPositionY, Action callback, Action Prizecomplete)
        {
            global::Map.Map instance = Singleton<global::Map.Map>.Instance;
            instance.StartCoroutine(SqueezeRewardWindowAndDoMagic(buildingDescription, scrollAmount, scrollPositionX, scrollPositionY, callback, Prizecomplete));
        }

        private static IEnumerator SqueezeRewardWindowAndDoMagic(Quests.BuildingDescription buildingDescription, int scrollAmount, int scrollPositionX, int scrollPositionY, Action callback, Action Prizecomplete)
        {
            var map = Singleton<global::Map.Map>.Instance;
            UnityEngine.Vector3 vector = map.Cell2WorldPosition(scrollPositionX, scrollPositionY);
            // The same point, with its depth forced to -2, is used both as the squeeze target and
            // as the prize position.
            vector.z = -2f;
            // Yielding on the nested coroutine makes the prize appear only after the squeeze
            // animation has finished.
            yield return map.StartCoroutine(AbstractRewardScene.SqueezeRewardWindow(vector, null));
            
            map.prizes.Create(vector, "scrollreward", false);
            if (callback != null)
            {
                callback();
            }
            if (Prizecomplete != null)
            {
                Prizecomplete();
            }
        }
    }
}
