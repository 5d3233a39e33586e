/*
 * Rebuilds the town's map objects from bundled default layouts and repairs known leftover
 * buildings. Load must run after construction, because every rebuild reads the template collection
 * and the object list it stores. Each rebuild follows the same path: remove existing objects, read
 * a TextAsset from Resources, decode its bytes with BinMsg into a Hashtable, create one object per
 * entry of its "objects" list from a template, then write the map version given at construction to
 * the current game state. The two full rebuilds also save the player, while the partial update
 * only replaces objects outside the played area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Map.Minions;
using Quests;
using UnityEngine;

namespace Map
{
    public class MapArrangementActionsController
    {
        private Map m_Map;
        /// <summary>
        /// Written to Game.State.current.MapVersion at the end of every rebuild.
        /// </summary>
        private string m_MapVersion;

        /// <summary>
        /// Templates keyed by identifier; a layout entry's "identifier" has to be a key here.
        /// </summary>
        private Dictionary<string, MapObject> m_AvailableObjectsCollection;
        /// <summary>
        /// Live objects on the map, held by reference from Load; the full clear empties this same
        /// list.
        /// </summary>
        private List<MapObject> m_MapObjects;

        public MapArrangementActionsController(Map map, string mapVersion)
        {
            m_Map = map;
            m_MapVersion = mapVersion;
        }

        public void Load(Dictionary<string, MapObject> availableObjectsCollection, List<MapObject> mapObjects)
        {
            m_AvailableObjectsCollection = availableObjectsCollection;
            m_MapObjects = mapObjects;
        }

        /// <summary>
        /// Removes every live object with FastRemove, then empties m_MapObjects. Objects are copied
        /// to destroyList first, so no removal runs while m_MapObjects is being walked.
        /// </summary>
        private void ClearAllMapObjects()
        {
            var destroyList = new List<MapObject>();
            m_MapObjects.ForEach(delegate(MapObject mo) { destroyList.Add(mo); });
            destroyList.ForEach(delegate(MapObject mo)
            {
                mo.FastRemove();
            });
            destroyList.Clear();

            // Clearing after the removals leaves the list empty whether or not FastRemove takes
            // the entry out itself.
            m_MapObjects.Clear();
        }

        /// <summary>
        /// Removes only the objects the predicate accepts, through Remove(false) rather than
        /// FastRemove, and does not clear m_MapObjects itself. The list is copied first for the
        /// same reason as in the full clear.
        /// </summary>
        private void ClearAllMapObjects(Func<MapObject, bool> deletePredicate)
        {
            var destroyList = new List<MapObject>();
            m_MapObjects.ForEach(
                delegate(MapObject mo)
                {
                    if (deletePredicate(mo))
                    {
                        destroyList.Add(mo);
                    }
                });
            destroyList.ForEach(delegate(MapObject mo)
            {
                // The flag is set before Remove so that it is already in place when the removal
                // runs.
                mo.destroy.DontReducePrestige = true;
                mo.Remove(false);
            });
            destroyList.Clear();
        }

        /// <summary>
        /// Creates one map object per Hashtable in the layout list, using the template named by the
        /// entry's "identifier" and passing the whole entry to MapObject.CreateFromHashtable. A
        /// null list creates nothing.
        /// </summary>
        private void CreateMapObjectsFromList(ArrayList objects)
        {
            if (objects != null)
                foreach (Hashtable objectHash in objects)
                {
                    string ident = objectHash["identifier"] as string;
                    // An identifier missing from the collection makes this indexer throw
                    // KeyNotFoundException; the null check below only skips templates stored as
                    // null.
                    MapObject mapObject = m_AvailableObjectsCollection[ident];
                    if (mapObject != null)
                    {
                        MapObject obj = MapObject.CreateFromHashtable(m_Map, mapObject, objectHash);
                    }
                }
        }

        /// <summary>
        /// Same as the plain overload, but an entry is created only if the predicate accepts its
        /// template and its "x" and "y" cells. Those values must be boxed ints or the cast throws.
        /// The null check runs before the predicate, so a null template never reaches it.
        /// </summary>
        private void CreateMapObjectsFromList(ArrayList objects, Func<MapObject, int, int, bool> createPredicate)
        {
            if (objects != null)
                foreach (Hashtable objectHash in objects)
                {
                    string ident = objectHash["identifier"] as string;
                    MapObject mapObject = m_AvailableObjectsCollection[ident];
                    if (mapObject != null && createPredicate(mapObject, (int) objectHash["x"], (int) objectHash["y"]))
                    {
                        MapObject obj = MapObject.CreateFromHashtable(m_Map, mapObject, objectHash);
                    }
                }
        }

        /// <summary>
        /// Replaces the map with the intact town layout. It clears every object, opens location
        /// Eighth, loads "default-state_nice", then saves the player.
        /// </summary>
        public void LoadTownFlashback()
        {
            ClearAllMapObjects();
            m_Map.LocationsManager.OpenLocation(GameLocationsManager.LocationNumber.Eighth);

            TextAsset jsonMap = Resources.Load<TextAsset>("default-state_nice");
            var jsonMapHash = BinMsg.Decode(jsonMap.bytes) as Hashtable;
            // The asset is unloaded right after decoding, because only the decoded Hashtable is
            // used below.
            Resources.UnloadAsset(jsonMap);
            var objects = jsonMapHash["objects"] as ArrayList;
            CreateMapObjectsFromList(objects);

            Game.State.current.MapVersion = m_MapVersion;
            Game.State.player.Save(false);
        }

        /// <summary>
        /// Replaces the map with the broken-town layout. It clears special citizens except the
        /// current quest's starting character and sets the stored "gardens" entry to null. It then
        /// resets prestige to zero and saves the player; the prestige rank is rechecked only after
        /// that.
        /// </summary>
        public void LoadTownDestruction()
        {
            ClearAllMapObjects();
            GameQuestsManager questsManager = GameQuestsSingleton.Instance.QuestsManager;
            SpecialCitizensController.Instance.ClearAllCitizensExceptSome(new List<CitizenName>
            {
                questsManager.CurrentQuest.InitCharacter
            });
            Game.State.current.Map["gardens"] = null;

            TextAsset jsonMap = Resources.Load<TextAsset>("default-state_broken");
            var jsonMapHash = BinMsg.Decode(jsonMap.bytes) as Hashtable;
            Resources.UnloadAsset(jsonMap);
            var objects = jsonMapHash["objects"] as ArrayList;
            CreateMapObjectsFromList(objects);

            Game.State.current.MapVersion = m_MapVersion;
            Game.State.current.Prestige = new SafeInt(0);
            Game.State.player.Save(false);
            GameQuestsSingleton.Instance.PrestigeRanksManager.CheckRank(false);
        }

        /// <summary>
        /// Refreshes the parts of the map outside the played area from the broken default layout
        /// and leaves the rest alone. Removal and creation use the same test: an object is replaced
        /// when GetGeneralPosition, given lastOpenedLocationId, reports anything but InGame.
        /// Removal tests the live object's own x and y, while creation tests the x and y stored in
        /// the layout entry. Unlike the two full loads, this sets MapVersion but does not save the
        /// player.
        /// </summary>
        public void TryToUpdateByNewDefaultState(byte lastOpenedLocationId)
        {
            Func<MapObject, bool> predicate = delegate(MapObject mo)
            {
                MapObject.GeneralPosition gp = mo.GetGeneralPosition(m_Map, mo.x, mo.y, lastOpenedLocationId);
                return gp != MapObject.GeneralPosition.InGame;
            };
            ClearAllMapObjects(predicate);

            TextAsset jsonMap = Resources.Load<TextAsset>("default-state_broken");
            var jsonMapHash = BinMsg.Decode(jsonMap.bytes) as Hashtable;
            Resources.UnloadAsset(jsonMap);
            Func<MapObject, int, int, bool> createPredicate = delegate(MapObject mo, int x, int y)
            {
                MapObject.GeneralPosition gp = mo.GetGeneralPosition(m_Map, x, y, lastOpenedLocationId);
                return gp != MapObject.GeneralPosition.InGame;
            };
            var objects = jsonMapHash["objects"] as ArrayList;
            CreateMapObjectsFromList(objects, createPredicate);

            Game.State.current.MapVersion = m_MapVersion;
        }

        /// <summary>
        /// Once quest "loc00q00" has been completed at least once, replaces any remaining broken
        /// tavern and broken town hall with their intact templates at the same cell. Each building
        /// is handled separately, so one can be replaced when the other is absent.
        /// </summary>
        public void CheckConsistansy()
        {
            if (GameQuestsSingleton.Instance.QuestsManager.GetQuestCompleteTotalCount("loc00q00") > 0)
            {
                MapObject tavern = m_Map.MapObjectsController.FindExistingObject("b_tavern_broken");
                if (tavern != null)
                {
                    // Coordinates are read before DestroyObject, so the replacement is created
                    // where the broken building stood.
                    int x = tavern.x;
                    int y = tavern.y;
                    tavern.destroy.DestroyObject(true);
                    MapObject tmp = m_Map.MapObjectsController.FindObject("b_tavern");
                    MapObject obj = MapObject.Create(m_Map, tmp, x, y, 1, true, true);
                }
                MapObject townHall = m_Map.MapObjectsController.FindExistingObject("b_townHall_broken");
                if (townHall != null)
                {
                    int x = townHall.x;
                    int y = townHall.y;
                    townHall.destroy.DestroyObject(true);
                    MapObject tmp = m_Map.MapObjectsController.FindObject("b_townHall");
                    MapObject obj = MapObject.Create(m_Map, tmp, x, y, 1, true, true);
                }
            }
        }
    }
}
