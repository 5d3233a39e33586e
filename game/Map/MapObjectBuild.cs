/*
 * Shifts the build marker by ((columns − 3)/2, (rows − 3)/2) cells in world space, so 3×3 needs
 * none and 5×5 moves one cell, then repositions HUDs.
 */
using UnityEngine;
using Map.MapObjectHUD;

namespace Map
{
    public class MapObjectBuild : MapObjectUpgrade
    {
        public Transform build;

        protected override void Start()
        {
            base.Start();
            Vector2 middle = mapObject.map.Cell2WorldPosition((mapObject.columns - 3) / 2f, (mapObject.rows - 3) / 2f);
            build.localPosition += (Vector3)(middle - mapObject.map.Cell2WorldPosition(0f, 0f));
            MapObjectHUD.Base.RepositionHUDs(mapObject);
        }

    }
}
