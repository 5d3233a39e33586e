/*
 * Opens a map location as a reward. A coroutine on the Map singleton looks up the location's
 * darkness part and squeezes the reward window toward that part's camera cell. It then asks the
 * map's locations manager to open the location, and finally calls callback and Prizecomplete, each
 * only when it is not null.
 */
namespace Game.Cutscenes
{
	using System;
    using System.Collections;
    using Map;
    using Quests;

    public class OpenLocationScene : AbstractRewardScene
	{
		public static void Run(GameLocationsManager.LocationNumber locationId, Action callback, Action Prizecomplete)
		{
			global::Map.Map instance = Singleton<global::Map.Map>.Instance;
            instance.StartCoroutine(SqueezeRewardWindowAndDoMagic(locationId, callback, Prizecomplete));
		}

		private static IEnumerator SqueezeRewardWindowAndDoMagic(GameLocationsManager.LocationNumber locationId, Action callback, Action Prizecomplete)
		{
            var map = Singleton<global::Map.Map>.Instance;
            var locationsManager = GameQuestsSingleton.Instance.GameLocationsManager;
            // The location enum is narrowed to a byte to select its darkness part.
            var part = locationsManager.GetDarknessPart((byte)locationId);
            var targetCellWorldPosition = map.Cell2WorldPosition(part.m_CameraPointX, part.m_CameraPointY);
            yield return map.StartCoroutine(SqueezeRewardWindow(targetCellWorldPosition));

            // The location opens only after the squeeze coroutine completes.
            map.LocationsManager.OpenLocation(locationId);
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
