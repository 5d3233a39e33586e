/*
 * A placeable object on the cell-based map. It records its footprint, levels, flags and grid
 * position, and owns the selection, moving, upgrading, destroying and road-connection behaviours
 * that Create builds for it. Create clones a prefab and activates a level, then either restores
 * the object as already placed (the path CreateFromHashtable uses) or starts the build flow;
 * ToHashtable writes the matching keys back and leaves out values equal to the loading defaults.
 * SetPosition and SetCells write the object into the map's cell grid, after which
 * SetCellsMetaActions refreshes draw order, building hooks and road links; ClearCells and Remove
 * undo that. The object also keeps its named HUDs under one child transform, caches a location id
 * that decides whether it sits in a closed location, and carries a dark/light state that it pushes
 * to its level, shared levels and road connections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using I2.Loc;
using UnityEngine;
using Game;
using Map.Minions;
using Map.MapObjectBehaviours;
using Map.MapObjectHUD;
using Map.Buildings;
using Quests;


namespace Map
{
    public class MapObject : MonoBehaviour
    {
        public enum GeneralPosition { Unassigned, InGame, Hidden }


        /// <summary>
        /// Footprint size in cells; every cell loop in the class covers rows × columns cells,
        /// starting at (x, y).
        /// </summary>
        public int columns = 1;
        public int rows = 1;
        public bool showLevel = true;
        public string identifier;
        /// <summary>
        /// Base number of copies allowed. GetMaxCount returns int.MaxValue when this is negative
        /// and otherwise adds bonus slots to it.
        /// </summary>
        [Space(10.0f)] public int maxCount = 1;
        [Tooltip("Имя коллекции которую будет использовать объект")]
        [SerializeField]
        string m_collectionID;

        public bool buildable;
        public bool broken;
        public bool road;
        public bool selectable;
        public bool moveable;
        /// <summary>
        /// Set by Create when a new object that is normally fixed is made moveable only so it can
        /// be positioned. It records that moveable must be switched back off.
        /// </summary>
        [NonSerialized]
        public bool isTemporaryMoveableForBuilding;
        public bool upgradeable;
        public bool reconstructable;
        public bool destroyable;
        public bool isDecoration;
        public bool isGroundObject;
        public bool hasDoor;
        public bool spawnBuilders;
        public bool isAppearing;
        public bool m_ObjectRotation;
        public bool hasSkins;

        /// <summary>
        /// In GetMaxCount, each entry whose requirements hold adds one slot, and each value in
        /// countDependLevels adds one once the player level reaches it.
        /// </summary>
        public Cost.Building[] countDependBuildings;
        public int[] countDependLevels;
        public MapObjectLevel[] levels;
		public MapObjectSharedLevels[] sharedLevels;
        public MapObjectRoadConnection[] roadConnections;
        public List<Vector2Int> roadConnects = new List<Vector2Int>();
        public bool isNeedRoadConnect;
        public bool connectionFromEitherSide;
        public bool hasPassage;
        public string[] possibleUpgrades;
        public string[] possibleSkins;
        public bool needSalute = true;
		public bool CanReplace = true;

        public Selectable select;
        public Moveable move;
        public Upgradeable upgrade;
        public Destroyable destroy;
        public Connectable connect;

        [NonSerialized]
        public Map map;
        /// <summary>
        /// A number kept per identifier. A new object awaiting placement takes the current building
        /// count; a restored object reads it from the hashtable. UniqueIdentifier joins it to
        /// identifier with a dash.
        /// </summary>
        [NonSerialized]
        public int instance;
        [NonSerialized]
        public int x;
        [NonSerialized]
        public int y;
        /// <summary>
        /// True while a freshly created object waits for the player to place it; Upgradable returns
        /// false during that time.
        /// </summary>
        [NonSerialized]
        public bool newCreated;
        /// <summary>
        /// The active level. Most members read it directly, so it must be set before they run.
        /// </summary>
        [NonSerialized]
        public MapObjectLevel currentLevel;

        /// <summary>
        /// HUDs keyed by name, created lazily by CreateHUD and all parented under hudsTransform.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, MapObjectHUD.Base> huds;
        [NonSerialized]
        public Transform hudsTransform;

        [NonSerialized]
        public Buildings.Base building;
        [NonSerialized]
        public CoordinatesIndicator m_CoordinatesIndicator;
		/// <summary>
		/// Cached highest location id under the footprint. -1 means not yet computed; SetPosition
		/// resets it to -1 so IsInClosedLocation computes it again.
		/// </summary>
		[NonSerialized]
		public int m_LocationId = -1;
        /// <summary>
        /// Records whether Darken has been applied. It makes repeated Darken or Lighten calls do
        /// nothing, and TemporaryLighten leaves it unchanged.
        /// </summary>
        [NonSerialized]
        public bool m_IsDark;

        public bool IsDestroyMinion = false;
        bool disableEvents;
        public bool DisableEvents
        {
            get => disableEvents;
            set
            {
                disableEvents = value;
            }
        }

        public void SetCollectionID(string id)
        {
            m_collectionID = id;
        }


        public string GetCollectionID()
        {
            return m_collectionID;
        }

        /// <summary>
        /// For each level, copies the configured build cost into cost and the destroy cost (third
        /// argument true) into destroyCost. Where the config returns null, the level keeps its
        /// serialized value.
        /// </summary>
        public void InitCosts()
        {
            for (int i = 0; i < levels.Length; i++)
            {
                var cost = GameMapObjectsConfig.Instance.GetCost(identifier, levels[i].level, false);
                if (cost!=null)
                {
                    levels[i].cost.Copy(cost);
                }
                cost = GameMapObjectsConfig.Instance.GetCost(identifier, levels[i].level, true);
                if (cost != null)
                {
                    levels[i].destroyCost.Copy(cost);
                }
            }
        }

        static Action ald;
        /// <summary>
        /// Fills the level costs and caches the optional components. An upgradeable object that
        /// lacks a building component gets one added, so building is non-null for it.
        /// </summary>
        void Awake()
        {
            InitCosts();
            building = GetComponent<Buildings.Base>();
            m_CoordinatesIndicator = GetComponent<CoordinatesIndicator>();
            if (building == null && upgradeable)
            {
                building = gameObject.AddComponent<Buildings.Base>();
            }
        }

        void OnDestroy()
        {
            Tween.Stop(this);
        }

        public string UniqueIdentifier
        {
            get
            {
                return this.identifier + "-" + this.instance;
            }
        }

        /// <summary>
        /// Localization key built as obj_&lt;identifier&gt;_name. A broken object with no level or
        /// at level 0 gets _broken appended; for example, identifier well at level 0 gives
        /// obj_well_name_broken.
        /// </summary>
        public string NameTerm
        {
            get
            {
                string result = "obj_" + TermId + "_name";
                if(broken)
				{
					if (currentLevel == null || currentLevel.level == 0)
					{
						result += "_broken";
					}
				}
                return result;
            }
        }

        /// <summary>
        /// Same scheme ending in _description, with _level&lt;n&gt; added after any _broken suffix
        /// when the level is above 1. For example, identifier tower at level 3 gives
        /// obj_tower_description_level3, while level 1 keeps obj_tower_description.
        /// </summary>
        public string DescriptionTerm
        {
            get
            {
                string result = "obj_" + TermId + "_description";

                if(broken)
				{
					if (currentLevel == null || currentLevel.level == 0)
					{
						result += "_broken";
					}
				}
                if (currentLevel != null && currentLevel.level > 1)
                {
                    result = string.Format("{0}_level{1}", result, currentLevel.level);
                }
                return result;
            }
        }

        public string GetName()
        {
            return LocalizationManager.GetTermTranslation(NameTerm);
        }

        string TermId
        {
            get
            {
                return identifier;
            }
        }

        /// <summary>
        /// Returns maxCount plus one slot for each dependency that is met. addLevel asks about a
        /// future player level, and toAccountBuild false drops the building level and count checks,
        /// leaving only the player-level test. Example: maxCount 1, countDependLevels {5, 10} and
        /// player level 7 give 2 with addLevel 0 and 3 with addLevel 3.
        /// </summary>
        public int GetMaxCount(int addLevel = 0,bool toAccountBuild = true)
        {
            if (maxCount < 0)
            {
                return int.MaxValue;
            }
            int result = 0;

            if (countDependBuildings != null)
            {
                foreach(Cost.Building cb in countDependBuildings)
                {
                    int maxLevel = 0;
                    int count = 0;
                    // Highest level the required building has reached; stays 0 when none exists
                    // yet.
                    if (Singleton<State>.Instance.map.MapObjectsController.buildingsMaxLevel.ContainsKey(cb.building.identifier))
                    {
                        maxLevel = Singleton<State>.Instance.map.MapObjectsController.buildingsMaxLevel[cb.building.identifier];
                    }
                    count = map.MapObjectsController.GetBuildingCount(cb.building.identifier);
                    // An entry counts only when player level plus addLevel reaches its userLevel
                    // and, if toAccountBuild is set, the required building meets both the level
                    // and the count.
                    if (State.current.Level + addLevel >= cb.userLevel)
                    {
                        if (maxLevel >= cb.level || !toAccountBuild)
                        {
                            if (count >= cb.count || !toAccountBuild)
                            {
                                result += 1;
                            }
                        }
                    } 
                }
            }
            if (countDependLevels != null)
            {
                foreach (int i in countDependLevels)
                {
                    if (State.current.Level + addLevel >= i)
                    {
                        result += 1;
                    }
                    
                }
            }
            
            
          

            return maxCount + result;
        }

        /// <summary>
        /// Searches by the level number stored in each entry, not by array index, and returns null
        /// when no entry carries that number.
        /// </summary>
        public MapObjectLevel GetLevel(int level)
        {
            foreach (MapObjectLevel mol in levels)
            {
                if (mol.level == level)
                {
                    return mol;
                }
            }
            return null;
        }

        public MapObjectLevel GetFirstLevel()
        {
            return GetLevel(1);
        }

        /// <summary>
        /// Returns null at the highest level, which is how Upgradable detects the top; needs
        /// currentLevel to be set.
        /// </summary>
        public MapObjectLevel GetNextLevel()
        {
            return GetLevel(currentLevel.level + 1);
        }

        /// <summary>
        /// False while the object is still being placed, while an upgrade is running, or at the top
        /// level.
        /// </summary>
        public bool Upgradable()
        {
            return upgradeable && !newCreated && !upgrade.Upgrading() && (GetNextLevel() != null);
        }

        public void SetHudsScale(Vector3 newScale)
        {
            hudsTransform.localScale = newScale;
        }

        /// <summary>
        /// Takes the object off the navigation map before its cells change and adds it back
        /// afterwards, so navigation sees the new footprint. The current z is kept here, and
        /// SetCells then recomputes it through Reorder.
        /// </summary>
        public void SetPosition(int x, int y, bool replace, bool placedBefore = false)
        {
            Singleton<MapMinionNavigation>.Instance.RemoveOnNavMap(this);

            this.x = x;
            this.y = y;
            float z = transform.localPosition.z;
            Vector2 worldPosition = map.Cell2WorldPosition(x,y);
            transform.localPosition = new Vector3(worldPosition.x, worldPosition.y, z);

            SetCells(placedBefore, replace);

            // The location depends on the cells now covered, so the cache is marked uncomputed.
            m_LocationId = -1;

            Singleton<MapMinionNavigation>.Instance.AddOnNavMap(this);
        }

        /// <summary>
        /// Returns the HUD already registered under that name, or instantiates the prefab with that
        /// name from map.mapObjectHUDs under hudsTransform. A null or empty name creates only the
        /// container and returns null.
        /// </summary>
        public MapObjectHUD.Base CreateHUD(string HudName)
        {
            if(huds == null)
            {
                huds = new Dictionary<string, MapObjectHUD.Base>();
            }
            if(hudsTransform == null)
            {
                hudsTransform = new GameObject("huds").transform;
                hudsTransform.SetParent(transform);
                // A new container takes the map's current objects scale from mapPanZoom.
                hudsTransform.localScale = map.mapPanZoom.GetObjectsScale();
            }

            if (!string.IsNullOrEmpty(HudName))
            {
                if (huds.ContainsKey(HudName))
                {
                    return huds[HudName];
                }

                MapObjectHUD.Base hudPrefab = Array.Find (map.mapObjectHUDs, (h) => h.name == HudName );

                MapObjectHUD.Base newHud = NGUIUtils.Instantiate(hudsTransform, hudPrefab, Vector3.zero);

                newHud.name = HudName;
                newHud.map = map;
                newHud.mapObject = this;
                huds.Add(HudName, newHud);
                newHud.UpdateHUD();
                MapObjectHUD.Base.RepositionHUDs(this);
                return newHud;

            }
            return null;
        }

        public MapObjectHUD.Base GetHUD(string HudName)
        {
            if(huds == null || huds.Count == 0)
            {
                return null;
            }
            if (huds.ContainsKey(HudName))
            {
                return huds[HudName];
            }
            return null;
        }

        public void EnableHUD(bool enable, string HudName)
        {
            if (huds == null || huds.Count == 0)
            {
                return;
            }

            if (huds.ContainsKey(HudName))
            {
                huds[HudName].gameObject.SetActive(enable);
            }
        }

        /// <summary>
        /// Destroys and unregisters the named HUD, then repositions the rest. The repositioning
        /// runs even when the name is not found, as long as any HUD exists.
        /// </summary>
        public void RemoveHUD(string HudName)
        {
            if (huds == null || huds.Count == 0)
            {
                return;
            }
            if (huds.ContainsKey(HudName))
            {
                Destroy(huds[HudName].gameObject);
                huds.Remove(HudName);
            }
            MapObjectHUD.Base.RepositionHUDs(this);
        }

        /// <summary>
        /// Clones the prefab onto the map at (x, y). placedBefore marks an object restored from
        /// saved data. Otherwise forceBuild builds the object at once, and without forceBuild the
        /// player has to place it.
        /// </summary>
        public static MapObject Create(Map map, MapObject objectPrefab, int x, int y, int level = 1, bool placedBefore = false, bool forceBuild = false, bool isNewCitizen = false, bool createInvisible = false, int currentSprite = 0)
        {
            // Deactivates every level object on the prefab itself, so the clone starts with all
            // levels inactive and the chosen level is switched on afterwards.
            foreach (MapObjectLevel mol in objectPrefab.levels)
            {
                mol.gameObject.SetActive(false);
            }
            var result = Instantiate(objectPrefab);

            result.transform.SetParent(map.transform);
            result.transform.localScale = Vector3.one;
            result.transform.localPosition = map.Cell2WorldPosition(x, y);

            // A new object that is normally fixed becomes moveable for its placement, and the flag
            // remembers to revert that.
            if (!placedBefore && !result.moveable)
            {
                result.moveable = true;
                result.isTemporaryMoveableForBuilding = true;
            }

            // The behaviours are created before SetActiveLevel and SetPosition, because
            // SetPosition reaches connect through SetCellsMetaActions.
            map.MapObjectsController.mapObjects.Add(result);
            result.map = map;
            result.select = new Selectable(map, result);
            result.move = new Moveable(map, result);
            result.upgrade = new Upgradeable(map, result);
            result.destroy = new Destroyable(map, result);
            result.connect = new Connectable(map, result);
            result.x = x;
            result.y = y;

            // The second argument is true only for new objects. currentLevel must be set once this
            // returns, since the sprite load and the rest of Create read it.
            result.upgrade.SetActiveLevel(level, !placedBefore, isNewCitizen, createInvisible);
            if(result.m_ObjectRotation)
            {
                result.currentLevel.LoadSprite(currentSprite);
            }
            // replace is false, so cells held by other non-ground objects keep their owner, while
            // ground objects under the footprint are removed.
            result.SetPosition(x, y, false, placedBefore);
            // In alien state the object is made unmoveable, regardless of the temporary flag set
            // above.
            if (State.current.isAlien)
            {
                result.moveable = false;
            }

            // A restored object is already built, so it is not marked new, and building counts are
            // refreshed except in alien state.
            if (placedBefore)
            {
                result.newCreated = false;
                if (!State.current.isAlien)
                {
                    map.MapObjectsController.UpdateBuildingsCount(false);
                }
            }
            else
            {
                
                // Immediate build: starts the build process and tries to drop the object where it
                // stands. On success the Build HUD is removed and the process completed; on
                // failure the temporary moveable flag is reverted.
                if (forceBuild)
                {
                    map.MapBuildingProcessController.BuildingProcessStarted(result);

                    if (result.move.Drop(false))
                    {
                        result.RemoveHUD("Build");
                        map.MapBuildingProcessController.BuildingProcessCompleted(result);
                    }
                    else if (result.isTemporaryMoveableForBuilding)
                    {
                        result.moveable = false;
                        result.isTemporaryMoveableForBuilding = false;
                    }
                }
                else
                {
                    // Player placement: instance takes the current count for this identifier, then
                    // the object is picked up for dragging and given a Build HUD.
                    result.instance = map.MapObjectsController.GetBuildingCount(result.identifier);
                    result.newCreated = true;
                    result.move.Pick(true);
                    result.CreateHUD("Build");
                }
                // Only newly created objects reach the tutorial check.
                CheckSuitableTutorial(result);
            }

            return result;
        }

        /// <summary>
        /// Restores an object saved by ToHashtable. level defaults to 1 and currentSprite to 0 when
        /// missing, but x and y must be present, because unboxing null to int throws.
        /// </summary>
        public static MapObject CreateFromHashtable(Map map, MapObject objectPrefab, Hashtable t)
        {
            int level = t["level"] != null ? (int)t["level"] : 1;
            int currentSprite = t["currentSprite"] != null ? (int)t["currentSprite"] : 0;

            var result = Create(map, objectPrefab, (int)t["x"], (int)t["y"], level, true, false, false, false, currentSprite);

            // Upgrade and destroy timers resume from the saved start and end times, but only when
            // the object still allows that action.
            if (result.upgradeable && t["upgrading"] != null && (bool)t["upgrading"])
            {
                result.upgrade.ContinueUpgrade((double)t["upgradeStartTime"], (double)t["upgradeEndTime"]);
            }

            if (result.destroyable && t["destroying"] != null && (bool)t["destroying"])
            {
                result.destroy.ContinueDestroy((double)t["destroyStartTime"], (double)t["destroyEndTime"]);
            }

            // instance is written only when non-zero, so a missing key leaves the value Create
            // produced.
            if (t["instance"] != null)
            {
                result.instance = (int)t["instance"];
            }
            // Adds the level's prestige to the player's total. Remove subtracts the same amount
            // under matching conditions.
            if (!State.current.isAlien)
            {
                if ((int)result.currentLevel.cost.prestige > 0)
                {
                    State.current.Prestige += result.currentLevel.cost.prestige;
                }
            }

            return result;
        }

        /// <summary>
        /// Always writes identifier and position. Other keys are written only when they differ from
        /// the defaults CreateFromHashtable assumes (instance 0, level 1, sprite 0), or when an
        /// upgrade or destruction is running. Example: a level 1 object at (4, 7) with nothing
        /// running yields only identifier, x = 4 and y = 7.
        /// </summary>
        public Hashtable ToHashtable()
        {
            var result = new Hashtable
            {
                {"identifier", identifier },
                {"x", x },
                {"y", y }
            };

            if (instance != 0)
            {
                result["instance"] = instance;
            }

            if (currentLevel.level != 1)
            {
                result["level"] = currentLevel.level;
            }

            if(currentLevel.GetCurrentSprite() != 0)
            {
                result["currentSprite"] = currentLevel.GetCurrentSprite();
            }

            if(upgrade.Upgrading())
            {
                result["upgrading"] = true;
                result["upgradeStartTime"] = upgrade.StartTime;
                result["upgradeEndTime"] = upgrade.EndTime;
            }
            
            if(destroyable && destroy.Destroying())
            {
                result["destroying"] = true;
                result["destroyStartTime"] = destroy.StartTime;
                result["destroyEndTime"] = destroy.EndTime;
            }
            return result;
        }

        /// <summary>
        /// Full removal. It detaches the object from navigation, selection, the object list and the
        /// controller's selected and moving slots before freeing its cells, so those controller
        /// fields no longer point to it.
        /// </summary>
        public void Remove(bool flyweightPlaced = false)
        {
            Singleton<MapMinionNavigation>.Instance.RemoveOnNavMap(this);

            select.UnSelect();
            map.MapObjectsController.mapObjects.Remove(this);

            if (map.MapObjectsController.selectedObject == this)
            {
                map.MapObjectsController.selectedObject = null;
            }
            if (map.MapObjectsController.movingObject == this)
            {
                map.MapObjectsController.movingObject = null;
            }
            ClearCells();

            if (building != null)
            {
                building.OnRemove();
            }

            // Prestige is taken back unless flyweightPlaced is set, the state is alien, the level
            // grants none, or the destroy behaviour asks not to reduce it; ranks are then
            // rechecked.
            if (!flyweightPlaced && !State.current.isAlien && (int)currentLevel.cost.prestige > 0 && destroy.DontReducePrestige==false)
            {
                State.current.Prestige -= currentLevel.cost.prestige;
				Singleton<GameQuestsSingleton>.Instance.PrestigeRanksManager.CheckRank(false);	
            }


            // Removing a road can change which buildings are connected, so connectivity is
            // recomputed before the counts.
            if (road)
            {
                map.MapObjectsController.UpdateBuildingsConnected(false);
            }
            map.MapObjectsController.UpdateBuildingsCount(false);

            // When IsDestroyMinion is set, the special citizens named by the current level are
            // destroyed together with the object.
            if (IsDestroyMinion)
            {
                if (currentLevel != null)
                {
                    foreach (CitizenName cn in currentLevel.initNames)
                    {
                        Singleton<SpecialCitizensController>.Instance.DestroyCitizen(cn);
                    }
                }

            }

            Destroy(gameObject);
            map.Dirty = true;
        }

        /// <summary>
        /// Lighter removal: frees the cells and calls the building's removal hook. It leaves the
        /// object in mapObjects, keeps the controller's selected and moving references, and changes
        /// neither prestige nor building counts.
        /// </summary>
        public void FastRemove()
        {
            Singleton<MapMinionNavigation>.Instance.RemoveOnNavMap(this);

            select.UnSelect();

            ClearCells();

            if (building != null)
            {
                building.OnRemove();
            }

            Destroy(gameObject);
            map.Dirty = true;
        }

        /// <summary>
        /// Depth from grid position: layer = 900 − (2(x + y) + (rows − 1) + (columns − 1)), stored
        /// as z = −layer/1000. Example: a 2×2 object at x 3, y 4 gives 900 − (14 + 2) = 884, so z =
        /// −0.884; objects further along x + y get a larger z. Ground objects and roads use layer 0
        /// and therefore z 0.
        /// </summary>
        public void Reorder()
        {
            int layer = 900 - (((y + x) * 2) + (rows - 1 + columns - 1)  );
            
            if(isGroundObject || road)
            {
                layer = 0;
            }
            

            // The object being dragged is skipped and keeps whatever z it currently has.
            if (map.MapObjectsController.movingObject != this)
            {
                Vector3 lp = transform.localPosition;
                lp.z = -layer / 1000.0f;
                transform.localPosition = lp;
            }
        }

        

        /// <summary>
        /// Claims every cell of the rows × columns footprint starting at (x, y). A ground object
        /// found in a cell is removed from the list, cleared and destroyed. The cell then goes to
        /// this object if it is empty or replace is true; otherwise its current owner keeps it.
        /// </summary>
        public virtual void SetCells(bool placedBefore, bool replace)
        {
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    MapCellsController.MapCellInfo currentCell = map.MapCellsController.GetCell(c + x, r + y);
                    MapObject cellObject = currentCell.m_MapObject;
                    if (cellObject != null && cellObject.isGroundObject)
                    {
                        map.MapObjectsController.mapObjects.Remove(cellObject);
                        // Clearing the ground object frees its whole footprint, including any
                        // cells outside this object's area.
                        cellObject.ClearCells();
                        Destroy(cellObject.gameObject);
                        cellObject = null;
                    }
                    if (cellObject == null || replace)
                    {
                        currentCell.m_MapObject = this;
                        map.MapCellsController.SetCell(c + x, r + y, currentCell);
                    }
                }
            }

            SetCellsMetaActions(placedBefore);
        }

        /// <summary>
        /// Post-placement steps shared by both SetCells versions: depth, placement hooks, road
        /// connections, the road check and the dirty flag.
        /// </summary>
        protected void SetCellsMetaActions(bool placedBefore)
        {
            Reorder();

            if (building != null)
            {
                building.OnPlace();
            }

            if (m_CoordinatesIndicator != null)
            {
                m_CoordinatesIndicator.OnPlace();
            }

            // Road connections are placed unless the object is broken and at level 0.
            if (roadConnections != null)
            {
                if ( !broken || currentLevel.level != 0)
                {
                    foreach (MapObjectRoadConnection connection in roadConnections)
                    {
                        connection.OnPlace(this);
                    }
                }
            }

            // A non-road object that needs a road checks its connection; placedBefore is passed
            // through.
            if (!road && isNeedRoadConnect)
            {
                connect.CheckGeneralConnection(placedBefore);
            }

            // The map is marked dirty only once it has finished loading, so restoring saved
            // objects does not mark it.
            if (map.Loaded)
            {
                map.Dirty = true;
            }
        }

        /// <summary>
        /// Frees only the cells that still point to this object, so cells another object took over
        /// through replace are left alone. It then runs the pick-up hooks.
        /// </summary>
        public virtual void ClearCells()
        {
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    MapCellsController.MapCellInfo currentCell = map.MapCellsController.GetCell(c + x, r + y);
                    if (currentCell.m_MapObject == this)
                    {
                        currentCell.m_MapObject = null;
                        map.MapCellsController.SetCell(c + x, r + y, currentCell);
                    }
                }
            }

            ClearCellsMetaActions();
        }

        protected void ClearCellsMetaActions()
        {
            Reorder();

            if (building != null)
            {
                building.OnPick();
            }

            if (m_CoordinatesIndicator != null)
            {
                m_CoordinatesIndicator.OnPick();
            }

            if (roadConnections != null)
            {
                foreach (MapObjectRoadConnection connection in roadConnections)
                {
                    connection.OnPick(this);
                }
            }
        }


        

        /// <summary>
        /// Plays the build effect, the upgrade effect, or for any other type the road effect, as a
        /// child of this object. A huds container created here uses scale one, unlike the zoom
        /// scale CreateHUD applies.
        /// </summary>
        public void ShowSalute(BuildDoneEffect.EffectType effectType)
        {
            if(hudsTransform == null)
            {
                hudsTransform = new GameObject("huds").transform;
                hudsTransform.SetParent(transform);
                hudsTransform.localScale = Vector3.one;
            }

            MapObjectHUD.Base.RepositionHUDs(this);

            BuildDoneEffect currentEffect;
            if (effectType == BuildDoneEffect.EffectType.Build)
            {
                currentEffect = map.buildDoneEffectPrefab;
            }
            else if (effectType == BuildDoneEffect.EffectType.Upgrade)
            {
                currentEffect = map.upgradeDoneEffectPrefab;
            }
            else
            {
                currentEffect = map.roadEffectPerfab;
            }

            var be = NGUIUtils.Instantiate(this, currentEffect, Vector3.zero);
            be.mapObject = this;
            be.gameObject.transform.localScale = Vector3.one;
            be.Start();
        }

        /// <summary>
        /// Places the initial citizens of every level up to the active one, so a level 3 object
        /// gets those of levels 1, 2 and 3.
        /// </summary>
        public void SetUpCitizens(bool isNewCitizen = false)
        {
            for (int i = 0; i < levels.Length; i++)
            {
                // This local shadows the field; this.currentLevel on the next line is the object's
                // active level.
                MapObjectLevel currentLevel = levels[i];
                if (currentLevel.level <= this.currentLevel.level)
                {
                    for (int j = 0; j < currentLevel.initNames.Count; j++)
                    {
                        Singleton<SpecialCitizensController>.Instance.PutCharacter(currentLevel.initNames[j], this, isNewCitizen);
                    }
                }
            }

            SetUpTutorials();
        }

        private void SetUpTutorials()
        {
            
        }

        /// <summary>
        /// For the b_playerHouse identifier only, schedules a delayed real-time check. That check
        /// starts the EnterName tutorial if it has not been played and the current quest is
        /// loc00q04 in a state past Current.
        /// </summary>
        static void CheckSuitableTutorial(MapObject building)
        {
            if (building != null)
            {
                switch (building.identifier)
                {
                    case "b_playerHouse":
                        {
                            Tween.Delay(3.1999998f, () =>
                            {
                                GameQuestsManager questsManager = Singleton<GameQuestsSingleton>.Instance.QuestsManager;

                                if (!Tutorial.IsTutorialPlayed(Tutorial.Type.EnterName) && questsManager.CurrentQuest != null && questsManager.CurrentQuest.ID == "loc00q04" && questsManager.CurrentQuest.State > Quest.States.Current)
                                {
                                    Tutorial.StartTutorial(Tutorial.Type.EnterName);
                                }
                            }).RealTime.Start();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Caches the highest location id among the footprint cells at the current position; the
        /// result is 0 when every cell has id 0.
        /// </summary>
        protected virtual void CheckLocation(byte lastOpenLocationId)
        {
            byte currentLocation = 0;

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    byte cellLocation = map.MapCellsController.GetCell(c + x, r + y).m_LocationId;
                    if (cellLocation > currentLocation)
					{
						currentLocation = cellLocation;
					}
                }
            }

			m_LocationId = currentLocation;
		}

        /// <summary>
        /// Classifies a footprint placed at (startX, startY) on mapInstance, not at the object's
        /// own position, by the highest cell location id. Above lastOpenedLocation gives Hidden, 0
        /// gives Unassigned, otherwise InGame. Example: ids {1, 3} with last opened 2 give Hidden;
        /// with last opened 3 they give InGame.
        /// </summary>
        public virtual GeneralPosition GetGeneralPosition(Map mapInstance, int startX, int startY, byte lastOpenedLocation)
        {
            GeneralPosition position = GeneralPosition.InGame;
            byte currentLocation = 0;

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    byte cellLocation = mapInstance.MapCellsController.GetCell(c + startX, r + startY).m_LocationId;
                    if (cellLocation > currentLocation)
                    {
                        currentLocation = cellLocation;
                    }
                }
            }

            if (currentLocation > lastOpenedLocation)
            {
                position = GeneralPosition.Hidden;
            }
            else if (currentLocation == 0)
            {
                position = GeneralPosition.Unassigned;
            }

            return position;
        }

        /// <summary>
        /// Computes the location lazily when the cache is -1, then reports whether it lies beyond
        /// the last opened one. Example: cached 4 with last opened 3 is closed.
        /// </summary>
        public bool IsInClosedLocation(byte lastOpenLocationId)
		{
			if (m_LocationId < 0)
			{
				CheckLocation(lastOpenLocationId);
			}

			return m_LocationId > lastOpenLocationId;
		}

        /// <summary>
        /// Darkens the active level, the shared levels and the road connections once; the flag
        /// turns repeated calls into no-ops.
        /// </summary>
        public void Darken()
        {
            if (!m_IsDark)
            {
                currentLevel.Darken();

                foreach (MapObjectSharedLevels sharedLevel in sharedLevels)
                {
                    sharedLevel.Darken();
                }

                foreach (MapObjectRoadConnection roadConnection in roadConnections)
                {
                    roadConnection.Darken();
                }
                    

                m_IsDark = true;
            }
        }

        /// <summary>
        /// Undoes Darken on all three parts and clears the flag; does nothing on an object that is
        /// already lit.
        /// </summary>
        public void Lighten()
        {
            if (m_IsDark)
            {
                currentLevel.Lighten();

                foreach(MapObjectSharedLevels sharedLevel in sharedLevels)
                {
                    sharedLevel.Lighten();
                }

                foreach(MapObjectRoadConnection roadConnection in roadConnections)
                {
                    roadConnection.Lighten();
                }

                m_IsDark = false;
            }
        }

        /// <summary>
        /// Reverses TemporaryLighten on a dark object; m_IsDark stays true throughout.
        /// </summary>
        public void DarkenFromTemporaryLighten()
        {
            if (m_IsDark)
            {
                currentLevel.DarkenFromTemporaryLighten();

                foreach(MapObjectSharedLevels sharedLevel in sharedLevels)
                {
                    sharedLevel.DarkenFromTemporaryLighten();
                }

                foreach(MapObjectRoadConnection roadConnection in roadConnections)
                {
                    roadConnection.DarkenFromTemporaryLighten();
                }

                m_IsDark = true;
            }
        }

        /// <summary>
        /// Lightens a dark object without clearing m_IsDark, so DarkenFromTemporaryLighten or
        /// Lighten still take effect afterwards. Does nothing on a lit object.
        /// </summary>
        public void TemporaryLighten()
        {
            if (m_IsDark)
            {
                currentLevel.TemporaryLighten();

                foreach (MapObjectSharedLevels sharedLevel in sharedLevels)
                {
                    sharedLevel.TemporaryLighten();
                }

                foreach (MapObjectRoadConnection roadConnection in roadConnections)
                {
                    roadConnection.TemporaryLighten();
                }
            }
        }

        /// <summary>
        /// Editor context-menu commands that step the active level down or up by one through the
        /// upgrade behaviour.
        /// </summary>
        [ContextMenu("Level Down")]
        public void LevelDownBuilding()
        {
            upgrade.SetActiveLevel(currentLevel.level - 1);
        }

        [ContextMenu("Level Up")]
        public void LevelUpBuilding()
        {
            upgrade.SetActiveLevel(currentLevel.level + 1);
        }

        /// <summary>
        /// Editor command that attaches an indicator cloned from the controller's template, placed
        /// at this object's origin, unless one already exists.
        /// </summary>
        [ContextMenu("Add Coordinates Indicator")]
        public void AddCoordinatesIndicator()
        {
            if (m_CoordinatesIndicator == null)
			{
				CoordinatesIndicatorInjectable indicator = Instantiate(map.MapObjectsController.m_CoordinatesIndicator);
				indicator.transform.SetParent(transform);
				indicator.transform.localPosition = Vector3.zero;
				indicator.InjectMapObject(this);

				m_CoordinatesIndicator = indicator;
			}
        }

        [ContextMenu("Remove Coordinates Indicator")]
        public void RemoveCoordinatesIndicator()
        {
            if (m_CoordinatesIndicator != null)
			{
				Destroy(m_CoordinatesIndicator.gameObject);
				m_CoordinatesIndicator = null;
			}
        }

        /// <summary>
        /// Toggles the whole HUD container. hudsTransform must already exist; CreateHUD or
        /// ShowSalute creates it.
        /// </summary>
        public void SetActiveHud(bool isActive)
        {
            hudsTransform.gameObject.SetActive(isActive);
        }
        
        /// <summary>
        /// Toggles each HUD child separately and leaves the container's own active state as it is.
        /// </summary>
        public void SetActiveChildHud(bool isActive)
        {
            for (int i = 0; i < hudsTransform.transform.childCount; i++)
            {
                hudsTransform.transform.GetChild(i).gameObject.SetActive(isActive);
            }
        }
    }
}
