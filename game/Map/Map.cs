/*
 * Central singleton for the town map scene. The first enable builds the controllers, road path
 * finder, environment and HUD. Every enable then reloads map objects and prizes from
 * State.current.Map, sets up the quest, location and collection managers, and switches the town UI
 * off. Every disable saves the map and destroys its objects. The class also converts between
 * isometric cells and world positions, places new objects or reward buildings, and coordinates
 * building and darkness-location selection with the HUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using Map.Buildings;
using Map.Minions;
using UnityEngine;
using Game.Windows.UnityGui;
using Map.Prizes;
using Quests;

namespace Map
{
    public class Map : Singleton<Map>
    {
        /// <summary>
        /// Sprite collections keyed by asset name, built lazily from m_MapCollectionInspector. Two
        /// entries with the same name make Dictionary.Add throw.
        /// </summary>
        Dictionary<string, tk2dSpriteCollectionData> m_MapCollection;

        [Header("Map Collection")]
        public List<tk2dSpriteCollectionData> m_MapCollectionInspector = new List<tk2dSpriteCollectionData>();

        [Space(15)]
        public MapPanZoom mapPanZoom;

        /// <summary>
        /// The columns, rows and starting cell below are passed unchanged to MapCellsController.
        /// </summary>
        [SerializeField]
        int m_Columns = 2;

        [SerializeField]
        int m_Rows = 2;
        [SerializeField]
        int m_StartingColumn;
        [SerializeField]
        int m_StartingRow;

        [SerializeField]
        MapObject m_UnavailableCellObject;

        [SerializeField]
        CoordinatesIndicatorInjectable m_CoordinatesIndicator;

        [SerializeField]
        MapObject[] availableObjects;

        [SerializeField]
        UguiHud m_uGuiHudPrefab;

        [SerializeField]
        Darkness m_DarknessPrefab;

        public Prizes.Prizes prizes = new Prizes.Prizes();

        public MapObjectHUD.Base[] mapObjectHUDs;

        public BuildDoneEffect upgradeDoneEffectPrefab;
        public BuildDoneEffect buildDoneEffectPrefab;
        public BuildDoneEffect roadEffectPerfab;

        public GameObject m_GoddessAppearEffect;
        public GameObject m_WarlockAppearEffect;
        public GameObject m_CursedCase;

        public MapObjectTouch touchZonePrefab;
        public tk2dSprite mapObjectCell;
        public tk2dSprite mapObjectArrow;
        public BoxCollider2D mapObjectArrowTouch;

        public Transform m_uGuiCanvas;

        [HideInInspector]
        public string m_MapVersion;

        [HideInInspector]
        public MapCellsController.MapCellInfoDescr[] m_TownCells;

        [NonSerialized]
        public Game.Windows.UnityGui.UguiHud m_HUD;

        MapObjectsController m_MapObjectsController;
        MapCellsController m_MapCellsController;
        MapArrangementActionsController m_MapArrangementActionsController;
        MapBuildingProcessController m_MapBuildingProcessController;
        TownUISwitcher m_TownUISwitcher;

        [NonSerialized]
        public DarknessPart m_SelectedLocation;

        [NonSerialized]
        public MapRoadPathFinder m_PathRoadFinder;
        [NonSerialized]
        public TownEnvironment m_Environment;

        public MapObjectsController MapObjectsController { get { return m_MapObjectsController; } }
        public MapCellsController MapCellsController
        {
            get
            {
                // In the editor, the getter builds the controller on demand so it can be used
                // before OnEnable has run. At runtime it stays null until OnEnable creates it.
                if (m_MapCellsController == null && Application.isEditor) m_MapCellsController = new MapCellsController(this, m_TownCells, m_Columns, m_Rows, m_StartingColumn, m_StartingRow, m_UnavailableCellObject);
                return m_MapCellsController;
            }
        }
        public MapArrangementActionsController MapArrangementActionsController { get { return m_MapArrangementActionsController; } }
        public MapBuildingProcessController MapBuildingProcessController { get { return m_MapBuildingProcessController; } }

        public TownUISwitcher TownUISwitcher { get { return m_TownUISwitcher; } }

        Transform m_ParentRoot;

        Quests.GameLocationsManager m_LocationsManager;
        public GameLocationsManager LocationsManager
        {
            get
            {
                // Fetched from GameQuestsSingleton on first access and cached afterwards.
                if (m_LocationsManager == null) m_LocationsManager = GameQuestsSingleton.Instance.GameLocationsManager;
                return m_LocationsManager;
            }
        }

        MapObject m_BuildingToPurchase;

        void Awake()
        {
            SpecialCitizensController.Instance.AwakeFromMap();
        }

        void OnEnable()
        {
            // m_ParentRoot acts as a once-only guard, so the controllers, environment and HUD are
            // created on the first enable only. The code after this block runs on every enable.
            if (m_ParentRoot == null)
            {
                m_ParentRoot = transform.parent;

                // Prizes needs the map reference before Load fills it from the saved state.
                prizes.map = this;

                CreateCollectionData();

                m_MapObjectsController = new MapObjectsController(this, m_CoordinatesIndicator);
                m_MapCellsController = new MapCellsController(this, m_TownCells, m_Columns, m_Rows, m_StartingColumn, m_StartingRow, m_UnavailableCellObject);
                m_MapArrangementActionsController = new MapArrangementActionsController(this, m_MapVersion);
                m_MapBuildingProcessController = new MapBuildingProcessController(this);
                m_TownUISwitcher = new TownUISwitcher(this);

                m_PathRoadFinder = new MapRoadPathFinder(this);

                m_Environment = NGUIUtils.Instantiate<TownEnvironment>(transform, "Prefabs/Environment");

                m_HUD = Instantiate(m_uGuiHudPrefab, m_uGuiCanvas);
                // As the canvas's first sibling, the HUD is drawn behind the canvas's other
                // children.
                m_HUD.transform.SetAsFirstSibling();
                m_HUD.Init(this);
            }
            m_HUD.gameObject.SetActive(true);
            Main.Instance.camera3D.enabled = true;

            var gameQuestSingleton = GameQuestsSingleton.Instance;
            // Paired with ReleaseSubscriptions in OnDisable.
            gameQuestSingleton.GameCollectionsManager.MakeSubscriptions();

            TouchLocker.Multitouch = true;

            mapPanZoom.gameObject.SetActive(true);
            gameQuestSingleton.PrestigeRanksManager.Load();
            // Load runs on every enable and rebuilds the objects from the map state that the
            // previous OnDisable saved.
            Load();
            gameQuestSingleton.QuestsManager.IsMapLoaded = true;
            gameQuestSingleton.QuestsManager.IsHUDLoaded = true;
            // Reset on each enable, so the quest manager treats its single on-load actions as not
            // yet executed for this load.
            gameQuestSingleton.QuestsManager.AreSingleOnLoadActionsExecuted = false;

            // The darkness is initialised and refreshed only after Load has rebuilt the map
            // objects.
            LocationsManager.Init(m_DarknessPrefab);
            LocationsManager.UpdateDarkness();

            gameQuestSingleton.GameCollectionsManager.Load();

            SpecialCitizensController.Instance.OnEnableFromMap();

            if (!State.current.isAlien)
            {
                // Check for pending prestige upgrade
                gameQuestSingleton.PrestigeRanksManager.CheckRank(true);
            }

            TownUISwitcher.SwitchUI(false,false,false);
        }

		void Update()
        {
            // Runs every frame while MapObjectsController has a moving object.
            if (MapObjectsController.movingObject != null) MapObjectsController.movingObject.move.UpdatePosition();
		}

        void LateUpdate()
        {
            var currentScale = mapPanZoom.GetObjectsScale();
            // The HUD scale is pushed only when the x scale changes by more than 0.001. Starting
            // from 1, a change to 1.0005 is ignored but a change to 1.002 updates.
            if (Mathf.Abs(currentScale.x - m_CurrentObjectsScale) > 0.001f)
            {
                m_CurrentObjectsScale = currentScale.x;
                MapObjectsController.UpdateHudsScale(currentScale);
            }
        }

        private float m_CurrentObjectsScale = 1f;

        void OnDisable()
		{
            // The HUD, Main and quest singletons are each null-checked before use during disable.
            if (m_HUD != null)
            {
                m_HUD.gameObject.SetActive(false);
            }

            var mainInstance = Main.Instance;
            if (mainInstance != null)
            {
                Main.Instance.camera3D.enabled = false;
            }

            var gameQuestInstance = GameQuestsSingleton.Instance;
            if (gameQuestInstance != null)
            {
                gameQuestInstance.GameCollectionsManager.ReleaseSubscriptions();
            }

			TouchLocker.Multitouch = false;

            mapPanZoom.gameObject.SetActive(false);
            // Save must come before DestroyAll. DestroyAll clears m_Loaded and Dirty, and either
            // flag being false makes Save return without writing.
            Save();
            DestroyAll();
        }

        void CreateCollectionData()
        {
            if (m_MapCollection == null)
            {
                m_MapCollection = new Dictionary<string, tk2dSpriteCollectionData>();
                for (int i = 0; i < m_MapCollectionInspector.Count; i++)
                {
                    m_MapCollection.Add(m_MapCollectionInspector[i].name, m_MapCollectionInspector[i]);
                }
            }
        }

        public tk2dSpriteCollectionData GetCollectionData(string nameCollection)
        {
            CreateCollectionData();
            // A missing name logs an error, and the indexer then throws KeyNotFoundException.
            if (!m_MapCollection.ContainsKey(nameCollection)) Debug.LogError("can't find " + nameCollection);
            return m_MapCollection[nameCollection];
        }

        public bool IsTownBroken
        {
            get
            {
                // True when MapIntro and MapFlashback have both been played and neither is active.
                // Also true while MapFlashback is active and an object b_townHall_broken exists.
                return (Tutorial.IsTutorialActive(Tutorial.Type.MapIntro) == false && Tutorial.IsTutorialPlayed(Tutorial.Type.MapIntro) == true
                && Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) == false && Tutorial.IsTutorialPlayed(Tutorial.Type.MapFlashback) == true)
                || (Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback) == true && MapObjectsController.FindExistingObject("b_townHall_broken") != null);
            }
        }

        public Vector2 Cell2WorldPosition(float x, float y)
        {
            // Isometric projection. Each column step adds (0.36, 0.21), each row step adds (-0.36,
            // 0.21), and y is shifted by -20.79. For example, cell (10, 5) maps to (1.8, -17.64).
            return new Vector2(x * 0.36f - y * 0.36f, x * 0.21f + y * 0.21f - 20.79f);
        }

        public Vector2 World2CellPosition(float x, float y)
        {
			// This inverts Cell2WorldPosition; 99 equals 20.79 / 0.21 and undoes the y offset. For
			// example, (1.8, -17.64) gives z = (-84 - 5 + 99) / 2 = 5 and c = 5 + 5 = 10, so cell
			// (10, 5). Both results are rounded to whole cells.
			float z = (y / 0.21f - x / 0.36f + 99) / 2;
			float c = x / 0.36f + z;
			return new Vector2(Mathf.Round(c), Mathf.Round(z));
        }

        public Vector3 FromTownToCanvas(Vector3 pos)
        {
            Main main = Main.Instance; 

            // The point is projected through the 3D camera to the screen, then back through the
            // uGUI camera. Setting z to 0 places it on the canvas plane.
            Vector2 screenPoint = main.camera3D.WorldToScreenPoint(pos);
            var result = main.cameraUGUI.ScreenToWorldPoint(screenPoint);
            result.z = 0f;
            return result;
        }

        public MapObject AddObject(MapObject prefab, bool forceBuild = false)
        {
            Vector2 pos = Vector2.zero;

            if (!Tutorial.IsTutorialActive(Tutorial.Type.Decoration))
            {
                MapCellsController.FindFreeSpaceAroundCameraViewCenter(prefab.columns, prefab.rows, out pos);
            }
            else
            {
                // During the Decoration tutorial, the 2x2 block from cell (4, 51) to (5, 52) is
                // used when all four cells are empty. Otherwise free space is searched around the
                // camera view centre, the same as outside the tutorial.
                if (MapCellsController.IsEmpty(4, 51) && MapCellsController.IsEmpty(4, 52) && MapCellsController.IsEmpty(5, 51) && MapCellsController.IsEmpty(5, 52))
                {
                    pos = new Vector2(4, 51);
                }
                else
                {
                    MapCellsController.FindFreeSpaceAroundCameraViewCenter(prefab.columns, prefab.rows, out pos);
                }
            }


            // Nothing is created, and null is returned, while another object is selected or
            // moving.
            if (MapObjectsController.selectedObject == null && MapObjectsController.movingObject == null)
                return MapObject.Create(this, prefab, (int)pos.x, (int)pos.y, 1, false, forceBuild, false);

            return null;
        }

        public MapObject BuildReward(MapObject prefab, Vector2 position, int level = 1, bool isNewCitizen = false, bool addPrestige = true)
        {
            // Built at the given cell and level, and its citizens are set up straight away.
            MapObject result = MapObject.Create(this, prefab, (int)position.x, (int)position.y, level, false, true, isNewCitizen,true);
            result.SetUpCitizens();

            // Prestige is taken from the cost of the requested level and truncated to int. A
            // prestige prize is created only when the value is positive and addPrestige is true.
            int prestigeValue = (int)result.GetLevel(level).cost.prestige;

            if (prestigeValue > 0 && addPrestige == true)
            {
                // The as cast gives null if the created prize is not a Prestige. Both uses of
                // coins are guarded against that.
                var coins = prizes.Create(result, "prestige") as Prestige;
                if (coins != null)
                     coins.SetCount(prestigeValue);
                
                // Autocollect is set even when the prize could not be cast to Prestige.
                Prestige.Autocollect = true;
                if (coins != null)
                    coins.SetupAutocollect(m_HUD.m_CoinsDelayBeforeAutocollect);
            }
            if (prefab.identifier == "b_waterMill" && Tutorial.IsTutorialPlayed(Tutorial.Type.Watermill) == false)
            {
                Tween.Delay(2f + m_HUD.m_PuzzleButtonAnimationTime + 0.9f, () =>
                {
                }).Start();
            }
            return result;
        }

        public void StartPurchaseProcess(string mapObjectId)
        {
            var mapObject = MapObjectsController.FindObject(mapObjectId);
            MapBuildingProcessController.BuildingPurchasingProcessStarted(mapObject);
        }

        public void OnMapObjectSelect()
        {
            // A darkness location and a building are not kept selected at the same time. Selecting
            // a building first unselects the location, then collects prizes on the newly selected
            // object.
            if (m_SelectedLocation != null)
            {
                LocationsManager.Darkness.UnselectLocation(m_SelectedLocation);
            }

            prizes.Collect(m_MapObjectsController.selectedObject);
            m_HUD.OnSelectBuilding();
            Tutorial.Trigger(Tutorial.Signal.BuildingSelected);
        }

        public void OnLocationSelect()
        {
            // This is the mirror of OnMapObjectSelect. The building selection is dropped before
            // the HUD switches to location mode.
            if (m_MapObjectsController.selectedObject != null)
            {
                m_MapObjectsController.selectedObject.select.UnSelect();
            }
            m_HUD.OnSelectLocation();
        }
        
        public void OnMapObjectUnselect()
        {
            m_HUD.OnUnselectBuilding();
        }

        public void OnLocationUnselect()
        {
            m_HUD.OnUnselectLocation();
        }

        public bool Dirty { get { return m_Dirty; } set { m_Dirty = value; } }
        public bool Loaded { get { return m_Loaded; } }

        bool m_Dirty;
        bool m_Loaded;

        /// <summary>
        /// Leaves an empty map that counts as loaded and dirty. The next Save therefore writes
        /// empty object and prize lists over the map state.
        /// </summary>
        public void Clear()
        {
            DestroyAll();
            State.current.Map = new Hashtable();
            MapObjectsController.UpdateBuildingsCount();
            Dirty = true;
            m_Loaded = true;
        }

        void Load()
        {
            // With true, existing prizes are not destroyed here, and the citizens controller is
            // told this is a map load.
            DestroyAll(true);

            Hashtable mapHashtable = State.current.Map;

            // A missing or non-ArrayList objects entry becomes null through as.
            var objectsArrayList = mapHashtable["objects"] as ArrayList;
            MapObjectsController.Load(objectsArrayList, availableObjects);

            MapArrangementActionsController.Load(m_MapObjectsController.m_AvailableObjectsCollection, m_MapObjectsController.mapObjects);

            // When isAlien is set, building counts, connections and prizes are skipped, and so is
            // the version check below.
            if (State.current.isAlien == false)
            {
                MapObjectsController.UpdateBuildingsCount(true);
                MapObjectsController.UpdateBuildingsConnected(true, true);
                prizes.FromArrayList(mapHashtable["prizes"] as ArrayList);
            }

            if (State.current.isAlien == false && IsTownBroken == true)
            {
                // When the scene's map version differs from the saved one, the map is moved to the
                // new default state for the current location before the consistency check.
                if (m_MapVersion.CompareTo(State.current.MapVersion) != 0)
                {
                    TryToUpdateByNewDefaultState();
                }
                MapArrangementActionsController.CheckConsistansy();
            }

            m_Loaded = true;
        }

        public void Save()
        {
            // Writes only when the map is loaded, has unsaved changes, and the state exists, is
            // synchronized and is not alien.
            if (!m_Loaded || !Dirty || State.current == null || !State.current.Synchronized || State.current.isAlien == true) return;

            Game.GameState gameState = State.current;
            
            Hashtable entry = new Hashtable();
            entry.Add("objects", MapObjectsController.ToArrayList());
            entry.Add("prizes", prizes.ToArrayList());
            // gardens and b_treeOfLife are copied unchanged from the current map hashtable,
            // because this method does not build them.
            entry.Add("gardens", Game.State.current.Map["gardens"]);
            entry.Add("b_treeOfLife", Game.State.current.Map["b_treeOfLife"]);

            // The whole map hashtable is replaced, so any key other than these four is dropped.
            gameState.Map = entry;
            Dirty = false;
        }

        /// <summary>
        /// Always leaves the map unloaded and clean, so Save does nothing until Load or Clear sets
        /// m_Loaded again.
        /// </summary>
        void DestroyAll(bool onMapLoad = false)
        {
            if (MapObjectsController != null)
            {
                MapObjectsController.DestroyAll(onMapLoad);
            }
            if (!onMapLoad)
            { 
                prizes.DestroyAll();
            }

            SpecialCitizensController.Instance.ClearCitizens(onMapLoad);

            m_Loaded = false;
            Dirty = false;
        }

        public void TryToUpdateByNewDefaultState()
        {
            var locationId = LocationsManager.CurrentLocationId;
            MapArrangementActionsController.TryToUpdateByNewDefaultState((byte)locationId);
        }

        public void TryToFollowQuestObject(PuzzleQuest currentQuest, IQuestObject questObject)
        {
            if (questObject != null)
            {
                bool isCameraFollowingCharacter = currentQuest.IsCameraFollowingCharacter;
                // The camera follows only when the quest asks for it. It follows the object's
                // transform, and a delayed tween calls StopFollowing after CameraFollowingTime
                // seconds.
                float cameraDurationTime = currentQuest.IsCameraFollowingCharacter ? currentQuest.CameraFollowingTime : 0f;

                var cell = MapCellsController.CreateCellByWorldPosition(2, 2);
                if (isCameraFollowingCharacter)
                {
                    mapPanZoom.SetObjectToFollow(questObject.ObjectTransform, cell);
                    Tween.Delay(cameraDurationTime, () => { mapPanZoom.StopFollowing(); }).Start();
                }
            }
        }

        #region coordinates
        public void ToggleCoordinatesIndication()
        {
            MapObjectsController.ToggleCoordinatesIndication();
        }

        public void ToggleCoordinatesCursor()
        {
            MapObjectsController.ToggleCoordinatesCursor();
        }
        #endregion
    }
}
