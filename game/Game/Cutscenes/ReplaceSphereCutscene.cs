/*
 * Puts the magic sphere onto the map. If the hill variant of the sphere exists, it is destroyed
 * and the sphere is added at the hill's cell; otherwise the map chooses where to add it. When the
 * add returns an object, the camera zooms to it, the callback is delayed by one second, and
 * Prizecomplete runs at once. Creature switching is enabled in every case, even when the sphere
 * template was not found.
 */
using Core;
using UnityEngine;
using Map.Minions;

namespace Game.Cutscenes
{
    // ID свитка для ключа-локации
    public static class ReplaceSphereCutscene
    {
        public const  string id           = "s02";
        private const string building     = "b_magicSphere";
        private const string building_rep = "b_magicSphere_hill";
        public static void Run(System.Action callback, System.Action Prizecomplete)
        {
            // Ищем здание
            Map.Map map = Map.Map.Instance;
            Map.MapObject building2 = map.MapObjectsController.FindObject(building);
            if (building2 != null)
            {
                // меняем игровые объекты
                Map.MapObject building3 = map.MapObjectsController.FindExistingObject(building_rep);
                if (building3 != null)
                {
                    // The cell is read before the hill object is destroyed, so the sphere takes
                    // over exactly that cell.
                    int x = building3.x;
                    int y = building3.y;
                    building3.destroy.Done();
                    
                    building2 = map.MapObjectsController.AddObject(building2, x, y);
                }
                else
                {
                    building2 = map.AddObject(building2);
                }
                // Both callbacks run only when the add produced an object.
                if (building2 != null)
                {
                    // зумимся
                    map.mapPanZoom.ZoomTo(map.mapPanZoom.pinchMin, building2.transform.position, 1f, 0f);
					if (callback != null)
					{
                    	Tween.Delay(1f, callback).Target(map).Start();
					}
                    if(Prizecomplete != null)
                    {
                        Prizecomplete();
                    }
                }

            }
            Singleton<SpecialCitizensController>.Instance.SwitchCreature(true);
            
        }
    }
}
