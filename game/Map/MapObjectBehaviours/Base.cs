/*
 * Gives map object behaviours shared access to the owning map, the map object and its transform,
 * all captured by the two-argument constructor. ForEachLevelObject hands the callback the child
 * named "object" from each active shared level, then from the current level, then from the upgrade
 * when one is set, skipping any level without that child.
 */
using UnityEngine;
using System;

namespace Map.MapObjectBehaviours
{
    public class Base
    {
        protected Map map;
        protected MapObject mapObject;
        protected Transform transform;

        /// <summary>
        /// The parameterless constructor leaves map, mapObject and transform null.
        /// </summary>
        public Base() {}
        public Base(Map map, MapObject mapObject)
        {
            this.map = map;
            this.mapObject = mapObject;
            this.transform = mapObject.transform;
        }

        public void ForEachLevelObject(Action<Transform> callback)
        {
            Transform t;
            foreach (var sl in mapObject.sharedLevels)
            {
                if (sl.gameObject.activeSelf)
                {
                    t = sl.transform.Find("object");
                    if (t != null) callback(t);
                }
            }

            t = mapObject.currentLevel.transform.Find("object");
            if (t != null) callback(t);

            if (mapObject.upgrade.mapObjectUpgrade != null)
            {
                t = mapObject.upgrade.mapObjectUpgrade.transform.Find("object");
                if (t != null) callback(t);
            }
        }
    }
}
