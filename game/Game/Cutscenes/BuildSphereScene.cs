/*
 * Adds the magic-sphere building to the map from its prototype and zooms the camera onto it at the
 * pan-zoom's pinchMin level. It then starts the callback on a one-second tween delay and calls the
 * prize-complete action at once, before that callback runs.
 */
using System;
using UnityEngine;
using Map;
namespace Game.Cutscenes
{
	public class BuildSphereScene
	{
		public const string id = "s01";
		private const string building = "b_magicSphere_hill";
		public static void Run(Action callback, Action PrizeCompleteSave)
		{
			Map.Map instance = Singleton<Map.Map>.Instance;
			MapObject mapObject = instance.MapObjectsController.FindObject("b_magicSphere_hill");
			if (mapObject)
			{
				mapObject = instance.AddObject(mapObject, true);
				if (mapObject)
				{
					instance.mapPanZoom.ZoomTo(instance.mapPanZoom.pinchMin, (Vector2)mapObject.transform.position, 1f, 0f);
					if (callback != null)
					{
						Tween.Delay(1f, callback).Target(instance).Start();
					}
					if (PrizeCompleteSave != null)
					{
						PrizeCompleteSave();
					}
				}
			}
		}
	}
}
