/*
 * Keeps the list of objects placed on the map and answers queries about it: lookups by identifier,
 * building counts and highest levels, road connection per unique identifier, selection and moving,
 * and coordinate indicators. Load builds the identifier-to-prefab dictionary once and recreates
 * saved items from hashtables, while ToArrayList writes placed objects back out. DestroyAll is the
 * only member here that assigns mapObjects, so it has to run before anything that walks the list.
 * Building counts stay null after Load until UpdateBuildingsCount is called with force, and
 * GetBuildingCount reports zero until then.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Map.Buildings;

namespace Map
{
    public class MapObjectsController
    {
        /// <summary>
        /// Placed objects of the current map; the house properties and most lookups scan it in
        /// order and return the first match.
        /// </summary>
        [NonSerialized]
        public List<MapObject> mapObjects;
        /// <summary>
        /// Prefabs keyed by identifier, filled once from the first array passed to Load and read by
        /// Load, FindObject and the coordinate cursor.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, MapObject> m_AvailableObjectsCollection;

        /// <summary>
        /// Highest level seen per identifier; an identifier whose placed objects are all at level 0
        /// or below gets no entry.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, int> buildingsMaxLevel;
        /// <summary>
        /// Number of placed (not newCreated) objects per identifier; null until a forced
        /// UpdateBuildingsCount, and set back to null by Load.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, int> buildingsCount;
        /// <summary>
        /// Connection flags keyed by unique identifier such as "b_playerHouse-0", not by the plain
        /// identifier stored on each object.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, bool> buildingsRoadConnected;

        /// <summary>
        /// While either this or movingObject is set, AddObject refuses to create objects;
        /// CancelMovingAndSelection handles the selection first.
        /// </summary>
        [NonSerialized]
        public MapObject selectedObject;
        [NonSerialized]
        public MapObject movingObject;

        [NonSerialized]
        public CoordinatesIndicatorInjectable m_CoordinatesIndicator;

        private bool m_AreCoordinatesIndicationsShown = false;
        private bool m_IsCoordinatesCursorShown = false;

        private Map m_Map;

        /// <summary>
        /// Cached house lookups: a found object stays cached, while a null result is not stored, so
        /// the list is scanned again on every read until a match appears.
        /// </summary>
        private MapObject m_TreeOfLife;
        private MapObject m_EmeraldHouse;
        private MapObject m_GoldHouse;
        private MapObject m_RubyHouse;
        private MapObject m_WaterHouse;

        public MapObjectsController(Map map, CoordinatesIndicatorInjectable coordinatesIndicator)
        {
            m_Map = map;
            m_CoordinatesIndicator = coordinatesIndicator;
        }

        /// <summary>
        /// Возвращает объект постройки "Древо Жизни", если его нет на карте - возвращает null
        /// </summary>
        public MapObject TreeOfLife
        {
            get
            {
                if (m_TreeOfLife == null)
                {
                    m_TreeOfLife = mapObjects.Find(mo => mo.identifier == "b_treeOfLife");
                }
                return m_TreeOfLife;
            }
        }
        /// <summary>
        /// Unlike the house properties, this scans the list on every read and caches nothing.
        /// </summary>
        public MapObject StartingGoddess
        {
            get
            {
                MapObject goddess = mapObjects.Find(mo => mo.identifier == "goddessMain");
                return goddess;
            }
        }

        public MapObject EmeraldHouse
        {
            get
            {
                if (m_EmeraldHouse == null)
                    m_EmeraldHouse = mapObjects.Find(mo => mo.identifier == "b_masterHouse_emerald");
                return m_EmeraldHouse;
            }
        }
        public MapObject GoldHouse
        {
            get
            {
                if (m_GoldHouse == null)
                    m_GoldHouse = mapObjects.Find(mo => mo.identifier == "b_masterHouse_gold");
                return m_GoldHouse;
            }
        }
        public MapObject RubyHouse
        {
            get
            {
                if (m_RubyHouse == null)
                    m_RubyHouse = mapObjects.Find(mo => mo.identifier == "b_masterHouse_ruby");
                // Falls back to the "b_masterHouse_ruby2" identifier when no plain ruby house is
                // placed.
                if (m_RubyHouse == null)
                    m_RubyHouse = mapObjects.Find(mo => mo.identifier == "b_masterHouse_ruby2");
                return m_RubyHouse;
            }
        }
        public MapObject WaterHouse
        {
            get
            {
                if (m_WaterHouse == null)
                    m_WaterHouse = mapObjects.Find(mo => mo.identifier == "b_masterHouse_water");
                return m_WaterHouse;
            }
        }

        /// <summary>
        /// Возвращает первый возможный объект, перед добавлением объекта нужно проверять наличие (ID) чтобы не было дубликатов
        /// </summary>
        public MapObject FindExistingObject(string id)
        {
            for (int i=0; i<mapObjects.Count; i++)
            {
                if (mapObjects[i].identifier == id)
                    return mapObjects[i];
            }
            return null;
        }

        /// <summary>
        /// Like FindExistingObject, but skips matches that report being in a closed location for
        /// the current location id; null when every match is closed.
        /// </summary>
        public MapObject FindExistingObjectInOpenLocations(string id)
        {
            for (int i = 0; i < mapObjects.Count; i++)
            {
                if (mapObjects[i].identifier == id && !mapObjects[i].IsInClosedLocation(m_Map.LocationsManager.CurrentLocationId))
                {
                    return mapObjects[i];
                }
            }
            return null;
        }

        #region Loading and initialization
        public void Load(ArrayList objects, MapObject[] availableObjects)
        {
            // Clearing both makes UpdateBuildingsCount without force do nothing and
            // GetBuildingCount return 0 until a forced call rebuilds them.
            buildingsCount = null;
            buildingsMaxLevel = null;

            CreateAvailableBuildingsCollectionData(availableObjects);

            if (objects != null)
            {
                // Prestige is zeroed before the items are rebuilt and BonusPrestige is added once
                // after the loop; with a null list neither happens and Prestige keeps its value.
                Game.State.current.Prestige = 0;
                foreach (Hashtable item in objects)
                {
                    string identifier = item["identifier"] as string;
                    // An identifier absent from the available collection makes the indexer throw
                    // KeyNotFoundException, and the empty catch skips that item, as it does any
                    // exception from CreateFromHashtable; the remaining items still load.
                    try
                    {
                        MapObject obj = m_AvailableObjectsCollection[identifier];
                        if (obj != null)
                            MapObject.CreateFromHashtable(m_Map, obj, item);
                    }
                    catch (Exception)
                    {

                    }
                }
                Game.State.current.Prestige += Game.State.current.BonusPrestige;
            }

            // Runs after every load, including one with a null list.
            RemoveOldObjects();
        }

        public ArrayList ToArrayList()
        {
            // Objects still flagged newCreated are left out, so an object that is being placed but
            // not yet confirmed is not saved.
            ArrayList objects = new ArrayList(mapObjects.Count);
            mapObjects.ForEach(mo => {
                if (!mo.newCreated)
                    objects.Add(mo.ToHashtable());
            });
            return objects;
        }

        public void DestroyAll(bool onMapLoad = false)
        {
            if (mapObjects != null)
            {
                // Destroys each object's GameObject, skipping null entries, then empties the list;
                // a null list is replaced with an empty one instead.
                mapObjects.ForEach(mo =>
                {
                    if (mo != null && mo.gameObject != null)
                        GameObject.Destroy(mo.gameObject);
                });
                mapObjects.Clear();
            }
            else
                mapObjects = new List<MapObject>();
        }
        #endregion

        #region HUDs
        /// <summary>
        /// Обновить размер HUD
        /// </summary>
        public void UpdateHudsScale(Vector3 newScale)
        {
            foreach (var mo in mapObjects)
            {
                // Only objects that have at least one HUD are rescaled.
                if (mo.huds != null && mo.huds.Count > 0)
                {
                    mo.SetHudsScale(newScale);
                }
            }
        }
        #endregion
        #region Buildings data
        private void CreateAvailableBuildingsCollectionData(MapObject[] availableObjects)
        {
            // The dictionary is built only on the first call; later calls keep the first set even
            // when a different array is passed, and duplicate identifiers in that first array make
            // Dictionary.Add throw.
            if (m_AvailableObjectsCollection==null)
            {
                m_AvailableObjectsCollection = new Dictionary<string, MapObject>();
                foreach (MapObject mo in availableObjects)
                {
                    m_AvailableObjectsCollection.Add(mo.identifier, mo);
                }
            }           
        }

        public void UpdateBuildingsCount(bool force = false)
        {
            // Without force nothing happens while counts were never built or were reset by Load;
            // with force fresh dictionaries are created, and once built every call clears and
            // rebuilds them.
            if (buildingsCount == null)
            {
                if (!force)
                {
                    return;
                }

                buildingsCount = new Dictionary<string, int>();
                buildingsMaxLevel = new Dictionary<string, int>();
            }
            else
            {
                buildingsCount.Clear();
                buildingsMaxLevel.Clear();
            }
            mapObjects.ForEach(mo =>
                {
                    if (!mo.newCreated)
                    {
                        // TryGetValue leaves 0 for unseen identifiers. Example: two placed
                        // "b_farm" objects at levels 1 and 3 give count 2 and max level 3; a
                        // single one at level 0 gives count 1 and no max-level entry, since 0 < 0
                        // fails.
                        int count = 0;
                        int maxLevel = 0;
                        buildingsCount.TryGetValue(mo.identifier, out count);
                        buildingsMaxLevel.TryGetValue(mo.identifier, out maxLevel);
                        buildingsCount[mo.identifier] = count + 1;
                        if (maxLevel < mo.currentLevel.level)
                            buildingsMaxLevel[mo.identifier] = mo.currentLevel.level;
                    }
                });
            // The HUD achievement count is refreshed on every rebuild.
            m_Map.m_HUD.UpdateAchievementsCount(Quests.GameQuestsSingleton.Instance.AchievementManager.GetAchievementsDoneCount());
        }

        public int GetBuildingCount(string buildingId)
        {
            int count = 0;
            if (buildingsCount != null)
            {
                buildingsCount.TryGetValue(buildingId, out count);
            }
            return count;
        }

        /// <summary>
        /// Records val for the unique identifier; when it is the main house entry
        /// "b_playerHouse-0", every other building that needs a road re-checks its connection, with
        /// placedBefore passed through.
        /// </summary>
        public void UpdateBuildingsConnected(string uniqueIdentifier, bool val, bool placedBefore)
        {
            if (buildingsRoadConnected == null)
                buildingsRoadConnected = new Dictionary<string, bool>();

            buildingsRoadConnected[uniqueIdentifier] = val;

            if (uniqueIdentifier == "b_playerHouse-0")
                UpdateBuildingsConnected(false, placedBefore);
        }

        public void UpdateBuildingsConnected(bool checkMainHouse, bool placedBefore = false)
        {
            foreach (var mo in mapObjects)
            {
                // Objects identified "b_playerHouse" are skipped unless checkMainHouse is set, so
                // a main house update does not re-check the main house itself.
                if (!checkMainHouse && mo.identifier == "b_playerHouse")
                    continue;

                if (mo.isNeedRoadConnect)
                    mo.connect.CheckGeneralConnection(placedBefore);
            }
        }

        public bool IsConnectedBuilding(string uniqueIdentifier, bool byIndentifier = false)
        {
            if (buildingsRoadConnected == null)
                buildingsRoadConnected = new Dictionary<string, bool>();

            // Defaults to connected when the identifier is null or has no recorded entry.
            bool val = true;
            if (uniqueIdentifier != null && buildingsRoadConnected.ContainsKey(uniqueIdentifier))
            {
                // if main building is not connected then no building is connected
                buildingsRoadConnected.TryGetValue("b_playerHouse-0", out val);
                // TryGetValue sets val to false when the main house has no entry, so in that case
                // every recorded building reads as not connected.
                if (!val)
                    return false;

                buildingsRoadConnected.TryGetValue(uniqueIdentifier, out val);                
            }
            return val;
        }
        #endregion

        public MapObject FindObject(string id)
        {
            // Unknown ids log an error and return null instead of throwing.
            if (m_AvailableObjectsCollection.ContainsKey(id))
                return m_AvailableObjectsCollection[id];
            Debug.LogError("Tried to get invalid building from AvailableObjects: " + id);
            return null;
        }

        public MapObject AddObject(MapObject prefab, int x, int y, bool placed = false, bool forceBuild = false)
        {
            // Returns null while an object is selected or being moved; otherwise creates the
            // object at level 1.
            if (selectedObject == null && movingObject == null)
                return MapObject.Create(m_Map, prefab, x, y, 1, placed, forceBuild);
            return null;
        }

        public int GetLevelOfColorMasterHouse(MatchGame.GameElementColor.Color elementColor)
        {
            int level = 0;
            // The three colour houses contribute their level only once both MapIntro and
            // MapFlashback have been played and neither is still active; until then those colours
            // return 0.
            bool isTutorialsPlayed = Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) && !Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) &&
                                     Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback) && !Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback);

            switch (elementColor)
            {
                // Blue always returns 0, Black and White return MinLevel, and a missing house or
                // any colour not listed also returns 0.
                case MatchGame.GameElementColor.Color.Blue:
                    level = 0;
                    break;
                case MatchGame.GameElementColor.Color.Green:
                    if (EmeraldHouse != null && isTutorialsPlayed)
                        level = EmeraldHouse.currentLevel.level;
                    break;
                case MatchGame.GameElementColor.Color.Red:
                    if (RubyHouse != null && isTutorialsPlayed)
                        level = RubyHouse.currentLevel.level;
                    break;
                case MatchGame.GameElementColor.Color.Yellow:
                    if (GoldHouse != null && isTutorialsPlayed)
                        level = GoldHouse.currentLevel.level;
                    break;
                case MatchGame.GameElementColor.Color.Black:
                    level = (int)MatchGame.GameElementColor.MinLevel;
                    break;
                case MatchGame.GameElementColor.Color.White:
                    level = (int)MatchGame.GameElementColor.MinLevel;
                    break;
            }

            return level;
        }

        private void RemoveOldObjects()
        {
            int id = m_Map.LocationsManager.CurrentLocationId;
            if (id >= 80) //после этого меняется логика отображения божеств
            {
                // Only the first object with identifier "goddess" is removed.
                MapObject statue = FindExistingObject("goddess");
                if (statue != null)
                    statue.Remove();
            }
        }

        public void CancelMovingAndSelection()
        {
            // When both are set, only the selection is cancelled.
            if (selectedObject != null)
                selectedObject.select.UnSelect();
            else if (movingObject != null)
            {
                // A newly created object has never been placed, so it loses its Build HUD, is
                // removed and the building process is told it was cancelled; an existing object is
                // dropped back instead.
                if (movingObject.newCreated)
                {
                    movingObject.RemoveHUD("Build");
                    movingObject.Remove(true);

                    m_Map.MapBuildingProcessController.BuildingProcessCanceled(movingObject);
                }
                else
                    movingObject.move.Drop(false);
            }
        }

        #region Coordinates indication

        public void ToggleCoordinatesIndication()
        {
            if ( m_AreCoordinatesIndicationsShown )
            {
                HideCoordinatesIndication();
            }
            else
            {
                ShowCoordinatesIndication();
            }
        }

        public void ToggleCoordinatesCursor()
        {
            if ( m_IsCoordinatesCursorShown )
            {
                HideCoordinatesCursor();
            }
            else
            {
                ShowCoordinatesCursor();
            }
        }

        private void ShowCoordinatesIndication()
        {
            foreach ( MapObject mapObject in mapObjects )
            {
                // Road objects get no coordinates indicator, while hiding removes indicators from
                // every object.
                if ( !mapObject.road )
                {
                    mapObject.AddCoordinatesIndicator();
                }
            }

            m_AreCoordinatesIndicationsShown = true;
        }

        private void HideCoordinatesIndication()
        {
            foreach ( MapObject mo in mapObjects )
            {
                mo.RemoveCoordinatesIndicator();
            }

            m_AreCoordinatesIndicationsShown = false;
        }

        private void ShowCoordinatesCursor()
        {
            // Throws KeyNotFoundException if no "indicator" prefab was among the available
            // objects.
            MapObject indicator = m_AvailableObjectsCollection["indicator"];
            m_Map.AddObject( indicator, false );

            m_IsCoordinatesCursorShown = true;
        }

        private void HideCoordinatesCursor()
        {
            // Only the first "indicator" object in the list is removed.
            MapObject indicator = mapObjects.Find( mo => mo.identifier == "indicator" );

            if ( indicator != null )
            {
                indicator.Remove( true );
            }

            m_IsCoordinatesCursorShown = false;
        }

        #endregion Coordinates indication
    }
}
