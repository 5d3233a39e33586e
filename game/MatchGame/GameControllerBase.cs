/*
 * Gives every match-three controller one static access point. The GameController on the single
 * object tagged "GameController" is cached as Instance, and each static property returns one field
 * of its GameComponents struct. InitComponents fills that struct when Awake runs or when Instance
 * first resolves. It looks for each controller on the same GameObject first and then across the
 * scene. The accessors dereference Instance, so they throw a NullReferenceException whenever
 * Instance returns null.
 */
using System;
using UnityEngine;
using Adapters;

namespace MatchGame
{
    public class GameControllerBase : MonoBehaviour
    {
        /// <summary>
        /// Holds one reference per controller type. InitComponents fills it at runtime.
        /// </summary>
        [Serializable]
        public struct GameComponents
        {
            public TaskManager m_TaskManager;
            public SwapElementsController m_SwapElementsController;
            public GameObjectsFactory m_GameObjectsFactory;
            public GameFieldController m_GameFieldController;
            public GeneratorController m_GeneratorController;
            public PossibleMatchController m_PossibleMatchController;
            public StarBonusController m_StarBonusController;
            public BonusController m_BonusController;
            public TouchController m_TouchController;
            public CatchersController m_CatchersController;
            public BlockerController m_BlockerController;
            public TargetController m_TargetController;
            public PortalsController m_PortalsController;
            public SelectElementController m_SelectElementController;
            public LampsController m_LampsController;
            public BearsController m_BearsController;
            public RandomColorsController m_RandomColorsController;
            public RandomElementController m_RandomElementController;
            public TutorialController m_TutorialController;
            public BordersController m_BordersController;
            public ScoreController m_ScoreController;
            public IntroductoryBonusesController m_IntroductoryBonusesController;
            public EffectController m_EffectController;
            public EffectsManager m_EffectManager;
            public RecycleController m_RecycleController;
            public IceController m_IceController;
            public LockGameFieldController m_LockController;
            public MatchHelperController m_MatchHelperController;
            public EffectsPool m_EffectsPool;
            public MusicEditor m_MusicEditor;
            public SandController m_SandController;
            public GunController m_GunController;
            public FenceController m_FenceController;
            public GiftController m_GiftController;
            public ScreenShotController m_ScreenShotController;
            public CrowdController m_crowdController;
            public TransporterController m_transporterController;
        }

        /// <summary>
        /// Private and not marked SerializeField, so Unity does not fill it from the inspector;
        /// only InitComponents sets it.
        /// </summary>
        private GameComponents m_GameComponents;

        /// <summary>
        /// Shared by all accessors. Unity's overloaded null check treats a destroyed controller as
        /// null, so the next Instance call looks it up again.
        /// </summary>
        private static GameController m_instance = null;

        /// <summary>
        /// Runs the same lookups as the first Instance call, so the struct is resolved again at
        /// Awake even if Instance already filled it.
        /// </summary>
        public virtual void Awake()
        {
            InitComponents();
        }

        // Properties
        public static GameController Instance
        {
            get
            {
                // Lazy lookup: runs only until a GameController has been cached.
                if (m_instance == null)
                {
                    // Get Object
                    GameObject[] objs = GameObject.FindGameObjectsWithTag("GameController");

                    // Debug
                    if (objs.Length == 0)
                    {
                        // Nothing is cached on failure, so the next call searches the scene again.
                        return null;
                    }
                    else if (objs.Length > 1)
                    {
                        // More than one tagged object is treated as ambiguous and yields null.
                        Debug.LogError("There is more than two objects with tag 'GameObject' in scene");
                        return null;
                    }

                    // Get Component
                    m_instance = objs[0].GetComponent<GameController>();

                    // Debug
                    if (m_instance == null)
                    {
                        Debug.LogError("Can't get 'GameObject' component");
                        return null;
                    }

                    // Init components
                    m_instance.InitComponents();

                }

                return m_instance;
            }
        }

        /// <summary>
        /// Like every accessor below, it goes through Instance, so the first use can trigger the
        /// scene search.
        /// </summary>
        public static TaskManager TaskManager
        {
            get { return Instance.m_GameComponents.m_TaskManager; }
        }

        public static SwapElementsController SwapElementsController
        {
            get { return Instance.m_GameComponents.m_SwapElementsController; }
        }

        public static MatchGame.GameObjectsFactory GameObjectsFactory
        {
            get { return Instance.m_GameComponents.m_GameObjectsFactory; }
        }

        public static GameFieldController GameFieldController
        {
            get { return Instance.m_GameComponents.m_GameFieldController; }
        }

        public static GeneratorController GeneratorController
        {
            get { return Instance.m_GameComponents.m_GeneratorController; }
        }

        public static PossibleMatchController PossibleMatchController
        {
            get { return Instance.m_GameComponents.m_PossibleMatchController; }
        }

        public static BonusController BonusController
        {
            get { return Instance.m_GameComponents.m_BonusController; }
        }

        public static StarBonusController StarBonusController
        {
            get { return Instance.m_GameComponents.m_StarBonusController; }
        }

        public static TouchController TouchController
        {
            get { return Instance.m_GameComponents.m_TouchController; }
        }

        public static CatchersController CatchersController
        {
            get { return Instance.m_GameComponents.m_CatchersController; }
        }

        public static BlockerController BlockerController
        {
            get { return Instance.m_GameComponents.m_BlockerController; }
        }

        public static TargetController TargetController
        {
            get { return Instance.m_GameComponents.m_TargetController; }
        }

        public static PortalsController PortalsController
        {
            get { return Instance.m_GameComponents.m_PortalsController; }
        }

        public static SelectElementController SelectElementController
        {
            get { return Instance.m_GameComponents.m_SelectElementController; }
        }

        public static LampsController LampsController
        {
            get { return Instance.m_GameComponents.m_LampsController; }
        }

        public static BearsController BearsController
        {
            get { return Instance.m_GameComponents.m_BearsController; }
        }

        public static RandomColorsController RandomColorsController
        {
            get { return Instance.m_GameComponents.m_RandomColorsController; }
        }

        public static RandomElementController RandomElementController
        {
            get { return Instance.m_GameComponents.m_RandomElementController; }
        }

        public static TutorialController TutorialController
        {
            get { return Instance.m_GameComponents.m_TutorialController; }
        }

        public static BordersController BordersController
        {
            get { return Instance.m_GameComponents.m_BordersController; }
        }

        public static ScoreController ScoreController
        {
            get { return Instance.m_GameComponents.m_ScoreController; }
        }

        public static IntroductoryBonusesController IntroductoryBonusesController
        {
            get { return Instance.m_GameComponents.m_IntroductoryBonusesController; }
        }

        public static EffectController EffectController
        {
            get { return Instance.m_GameComponents.m_EffectController; }
        }

        public static EffectsManager EffectManager
        {
            get { return Instance.m_GameComponents.m_EffectManager; }
        }

        public static RecycleController RecycleController
        {
            get { return Instance.m_GameComponents.m_RecycleController; }
        }

        public static IceController IceController
        {
            get { return Instance.m_GameComponents.m_IceController; }
        }

        public static LockGameFieldController LockController
        {
            get { return Instance.m_GameComponents.m_LockController; }
        }

        public static MatchHelperController MatchHelperController
        {
            get { return Instance.m_GameComponents.m_MatchHelperController; }
        }

        public static EffectsPool EffectsPool
        {
            get { return Instance.m_GameComponents.m_EffectsPool; }
        }

        public static MusicEditor MusicEditor
        {
            get { return Instance.m_GameComponents.m_MusicEditor; }
        }

        public static SandController SandController
        {
            get { return Instance.m_GameComponents.m_SandController; }
        }

        public static GunController GunController
        {
            get { return Instance.m_GameComponents.m_GunController; }
        }

        public static FenceController FenceController
        {
            get { return Instance.m_GameComponents.m_FenceController; }
        }

        public static GiftController GiftController
        {
            get { return Instance.m_GameComponents.m_GiftController; }
        }

        public static CrowdController CrowdController
        {
            get { return Instance.m_GameComponents.m_crowdController; }
        }

        public static ScreenShotController ScreenShotController
        {
            get { return Instance.m_GameComponents.m_ScreenShotController; }
        }
        public static TransporterController TransporterController
        {
            get { return Instance.m_GameComponents.m_transporterController; }
        }

        /// <summary>
        /// Each lookup stands alone, so the order here only changes the order in which error logs
        /// appear. A failed lookup leaves its field null, and the error surfaces later at the
        /// accessor.
        /// </summary>
        protected void InitComponents()
        {
            // Init all component
            InitComponent(ref m_GameComponents.m_TaskManager);
            InitComponent(ref m_GameComponents.m_SwapElementsController);
            InitComponent(ref m_GameComponents.m_GameObjectsFactory);
            InitComponent(ref m_GameComponents.m_GameFieldController);
            InitComponent(ref m_GameComponents.m_GeneratorController);
            InitComponent(ref m_GameComponents.m_PossibleMatchController);
            InitComponent(ref m_GameComponents.m_StarBonusController);
            InitComponent(ref m_GameComponents.m_BonusController);
            InitComponent(ref m_GameComponents.m_TouchController);
            InitComponent(ref m_GameComponents.m_CatchersController);
            InitComponent(ref m_GameComponents.m_BlockerController);
            InitComponent(ref m_GameComponents.m_CatchersController);
            InitComponent(ref m_GameComponents.m_TargetController);
            InitComponent(ref m_GameComponents.m_PortalsController);
            InitComponent(ref m_GameComponents.m_SelectElementController);
            InitComponent(ref m_GameComponents.m_LampsController);
            InitComponent(ref m_GameComponents.m_BearsController);
            InitComponent(ref m_GameComponents.m_RandomColorsController);
            InitComponent(ref m_GameComponents.m_RandomElementController);
            InitComponent(ref m_GameComponents.m_TutorialController);
            InitComponent(ref m_GameComponents.m_BordersController);
            InitComponent(ref m_GameComponents.m_ScoreController);
            InitComponent(ref m_GameComponents.m_IntroductoryBonusesController);
            InitComponent(ref m_GameComponents.m_EffectController);
            InitComponent(ref m_GameComponents.m_EffectManager);
            InitComponent(ref m_GameComponents.m_RecycleController);
            InitComponent(ref m_GameComponents.m_IceController);
            InitComponent(ref m_GameComponents.m_LockController);
            InitComponent(ref m_GameComponents.m_MatchHelperController);
            InitComponent(ref m_GameComponents.m_EffectsPool);
            InitComponent(ref m_GameComponents.m_MusicEditor);
            InitComponent(ref m_GameComponents.m_SandController);
            InitComponent(ref m_GameComponents.m_GunController);
            InitComponent(ref m_GameComponents.m_FenceController);
            InitComponent(ref m_GameComponents.m_GiftController);
            InitComponent(ref m_GameComponents.m_crowdController);
            InitComponent(ref m_GameComponents.m_ScreenShotController);
            InitComponent(ref m_GameComponents.m_transporterController);
        }

        /// <summary>
        /// Resolves a component in this order: this GameObject, then the only instance of the type
        /// in the scene, then a tag search when tagName is given. Ambiguous or empty results log an
        /// error and leave the reference null.
        /// </summary>
        private void InitComponent<T>(ref T component, string tagName = null) where T : MonoBehaviour
        {
            // Get Component
            component = this.gameObject.GetComponent<T>();

            // If component not attached to this object
            if (component == null)
            {
                // Find components in scene
                T[] objs = (T[])FindObjectsOfType(typeof(T));

                // Two or more instances in the scene count as ambiguous, so none is picked.
                if (objs.Length > 1)
                {
                    Debug.LogError(string.Format("GameControlllerBase: can't find component by type '{0}'", typeof(T)));
                    component = null;
                    return;
                }
                else if (objs.Length == 1)
                {
                    // GetComponent on the found object returns that same component of type T.
                    component = objs[0].GetComponent<T>();
                    return;
                }

                // With no instance in the scene and no tag to fall back on, the lookup ends as
                // null.
                if (tagName == null)
                {
                    Debug.LogError(string.Format("GameControlllerBase: can't find component by type '{0}'", typeof(T)));
                    component = null;
                    return;
                }

                // Find gameobjects with needed tag
                GameObject[] objects = GameObject.FindGameObjectsWithTag(tagName);

                // Several tagged objects are treated like several scene instances: null and an
                // error.
                if (objects.Length > 1)
                {
                    Debug.LogError(
                        "GameControlllerBase:To many objects to get component from it");
                    component = null;
                }
                else
                {
                    // Takes the single tagged object's component of type T, which may be missing.
                    component = objects[0].GetComponent<T>();

                    if (component == null)
                    {
                        Debug.LogError(string.Format("GameControlllerBase: can't find component in sceneobject by type '{0}'", typeof(T)));
                        component = null;
                    }

                }
            }
        }

    }

}
