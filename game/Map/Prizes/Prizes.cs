/*
 * Keeps the list of prize objects on the map and makes them all through Spawn. Spawn turns an
 * identifier into a component, from a prefab under Resources when one exists or else a bare
 * object, parents it to the map, registers it and marks the map dirty. Create and
 * CreateAndDropFromSky then start its fall. FromArrayList rebuilds saved prizes from hashtables
 * written by ToArrayList, after removing everything on the map. Collect finds prizes by the
 * building they came from, a link that survives saving through the building's cell coordinates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Map.Prizes
{
    /// <summary>
    /// The prizes lying on the town map: creates them by identifier, collects those of a selected
    /// building, and saves them into the map state.
    /// </summary>
    public class Prizes
    {
        const string PrefabsPath = "Prefabs/Prizes/";
        const float SkyHeight = 6f;

        /// <summary>
        /// Known identifiers and the component added when no prefab exists; scrollreward gets the
        /// plain Base. Any other identifier, or null, makes Spawn log an error and return null.
        /// </summary>
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>
        {
            { "coins", typeof(Coins) }, { "dust", typeof(Dust) }, { "prestige", typeof(Prestige) },
            { "star", typeof(Star) }, { "puzzlereward", typeof(PuzzleReward) },
            { "collectionreward", typeof(CollectionReward) }, { "scrollreward", typeof(Base) },
        };

        public Map map;
        /// <summary>
        /// Entries leave only through DestroyAll, so collected or destroyed prizes may remain;
        /// every loop over it checks for null.
        /// </summary>
        public List<Base> prizes = new List<Base>();

        /// <summary>Drops the prize out of the building; it belongs to the building until collected.</summary>
        public Base Create(MapObject mapObject, string identifier, bool isTutorial = false, float animationFactor = 1f)
        {
            Base prize = Create(mapObject.transform.position, identifier, isTutorial, animationFactor);
            if (prize != null) prize.mapObject = mapObject;
            return prize;
        }

        public Base Create(Vector3 position, string identifier, bool isTutorial = false, float animationFactor = 1f, int count = 1)
        {
            Base prize = Spawn(identifier);
            if (prize == null) return null;
            prize.m_IsTutorial = isTutorial;
            // The count reaches the prize through the same hashtable path a load uses, so
            // FromHashtable decides how it is stored.
            prize.FromHashtable(new Hashtable { { "count", count } });
            // Pops up from the spot and falls back onto it.
            prize.MoveTo(position + Vector3.up, position, prize.m_DropTime * animationFactor);
            return prize;
        }

        public Base CreateAndDropFromSky(Vector2 position, string identifier)
        {
            Base prize = Spawn(identifier);
            if (prize == null) return null;
            // The position is read in the map's local space when the prize has a parent, else
            // taken as world space.
            Vector3 to = prize.transform.parent != null ? prize.transform.parent.TransformPoint(position) : (Vector3)position;
            // Starts SkyHeight (6) units above the landing spot and takes twice the usual drop
            // time.
            prize.MoveTo(to + Vector3.up * SkyHeight, to, prize.m_DropTime * 2f);
            return prize;
        }

        Base Spawn(string identifier)
        {
            Type type;
            if (identifier == null || !s_Types.TryGetValue(identifier, out type))
            {
                Debug.LogError("Unknown prize " + identifier);
                return null;
            }
            Transform parent = map != null ? map.transform : null;
            Base prefab = Resources.Load<Base>(PrefabsPath + identifier);
            // A prefab keeps its own components; the fallback object gets the type mapped to the
            // identifier.
            Base prize = prefab != null ? Object.Instantiate(prefab, parent) : (Base)new GameObject(identifier).AddComponent(type);
            // false keeps local coordinates, the same way Instantiate placed the prefab under its
            // parent.
            if (prefab == null && parent != null) prize.transform.SetParent(parent, false);
            prize.identifier = identifier;
            prize.map = map;
            prizes.Add(prize);
            if (map != null) map.Dirty = true;
            return prize;
        }

        /// <summary>Collects every prize that dropped from this building.</summary>
        public void Collect(MapObject mapObject)
        {
            if (mapObject == null) return;
            // A snapshot, so the loop is not broken if collecting changes the list.
            foreach (Base prize in prizes.ToArray())
                if (prize != null && prize.mapObject == mapObject) prize.Collect();
        }

        public void DestroyAll()
        {
            foreach (Base prize in prizes)
                if (prize != null) Object.Destroy(prize.gameObject);
            prizes.Clear();
        }

        /// <summary>Prizes already collected and still flying are not saved: they have been granted.</summary>
        public ArrayList ToArrayList()
        {
            var result = new ArrayList();
            foreach (Base prize in prizes)
                if (prize != null && !prize.IsCollected) result.Add(prize.ToHashtable());
            return result;
        }

        public void FromArrayList(ArrayList list)
        {
            // Loading replaces, never merges with, the prizes already on the map.
            DestroyAll();
            if (list == null) return;
            foreach (Hashtable t in list)
            {
                Base prize = Spawn(t["identifier"] as string);
                if (prize == null) continue;
                // z may be absent in a save and then defaults to 0.
                prize.transform.localPosition = new Vector3(Convert.ToSingle(t["x"]), Convert.ToSingle(t["y"]), Convert.ToSingle(t["z"] ?? 0f));
                prize.FromHashtable(t);
                // objectY is read only alongside objectX, and the building link is restored only
                // when that cell still exists.
                if (t["objectX"] != null && map != null)
                {
                    int x = Convert.ToInt32(t["objectX"]), y = Convert.ToInt32(t["objectY"]);
                    if (map.MapCellsController.IsCellExisting(x, y)) prize.mapObject = map.MapCellsController.GetCell(x, y).m_MapObject;
                }
            }
        }
    }
}
