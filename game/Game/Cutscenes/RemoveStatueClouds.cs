/*
 * When the mystery statue exists on the map, zooms toward it, removes its clouds one second later,
 * and calls Prizecomplete at once. The callback is deferred by three seconds, after the clouds
 * step has started. Special citizens' creature switching is turned on in every case, including
 * when the statue is absent.
 */
using UnityEngine;
using Core;
using Map.Minions;
using Map.Buildings;
using Quests;

namespace Game.Cutscenes
{
    // ID свитка для ключа-локации
    public static class RemoveStatueClouds
    {
        public const  string id       = "s03";
        private const string building = "b_mysteryStatue";
        public static void Run(System.Action callback, System.Action Prizecomplete)
        {
            Map.Map map           = Singleton<Map.Map>.Instance;
            Map.MapObject building2 = map.MapObjectsController.FindExistingObject(building);
            if (building2 != null)
            {
                var statue = building2.GetComponent<CrystalStatue>();
                // зумимся
                map.mapPanZoom.ZoomTo(map.mapPanZoom.pinchMin + 0.6f, building2.transform.position + new Vector3(-2f, 2.5f), 1f, 0f);
                Tween.Delay(1f, () =>
                {
                    statue.RemoveClouds();
                }).Start();
                if (callback != null)
                {
                    // Binding the delay to the map targets the tween at the map object.
                    Tween.Delay(3f, callback).Target(map).Start();
                }
                if (Prizecomplete != null)
                {
                    // Prizecomplete fires immediately, before both the delayed cloud removal and
                    // the callback.
                    Prizecomplete();
                }
            }
            Singleton<SpecialCitizensController>.Instance.SwitchCreature(true);
        }
    }
}
