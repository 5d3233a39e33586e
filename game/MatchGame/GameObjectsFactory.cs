/*
 * Turns saved level descriptions into Unity objects for a match-three board. Each Create method
 * instantiates an Inspector-assigned prefab under one of the layer roots held by
 * UiController.Instance, then places and scales it and attaches a model built from the
 * description. For most piece kinds it also counts a statistics key through AddToStatistic, which
 * forwards to the game field controller's Stats. CreateGameElement switches on the element type
 * and hands off to one builder per type, and the random-element and sand builders call back into
 * it for the element they produce or contain. The colour prefabs depend on shared state: a sprite
 * lookup that is loaded lazily and dropped by Clear, which PrepareColorPrefabs uses to write the
 * current level sprite into those prefab assets. Cells, generators, catchers, carpets, chains,
 * fences, ice, lilies and portals are placed from row and column through FromCellPosToXYpos, while
 * most elements take their position from the description's m_pos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MatchGame
{
/// <summary>
/// Several builders and both grid conversion methods are virtual, which lets a subclass change
/// placement, statistics or a single element kind without copying the rest. The prefab fields are
/// public so they can be assigned in the Inspector. Of all the prefabs, only the generator prefab
/// is checked for null before it is instantiated.
/// </summary>
public class GameObjectsFactory : MonoBehaviour
{
    /// <summary>
    /// Each colour prefab must carry GameElementColorView on its root. CreateColourGameElement
    /// reads that view back after instantiation, and SetLevelToColorPrefab uses its SpriteName to
    /// find the level sprite and replaces its m_Background sprite.
    /// </summary>
    [Header("Game color elements prefabs")]
    [Tooltip("Prefab with match3 cell")]
    public GameObject m_cellViewPrefab;
    [Tooltip("Prefab for blue element")]
    public GameObject m_blueColorPrefab;
    [Tooltip("Prefab for red element")]
    public GameObject m_redColorPrefab;
    [Tooltip("Prefab for green element")]
    public GameObject m_greenColorPrefab;
    [Tooltip("Prefab for yellow element")]
    public GameObject m_yellowColorPrefab;
    [Tooltip("Prefab for black element")]
    public GameObject m_BlackColorPrefab;
    [Tooltip("Prefab for white element")]
    public GameObject m_WhiteColorPrefab;

	/// <summary>
	/// CreateSuperGameElement picks one of these by SuperElementType and puts it under
	/// m_GameObjectsView. The horizontal small lightning field has no m_ prefix but is read in the
	/// same way as the others.
	/// </summary>
	[Header("Game super elements prefabs")]
    [Tooltip("Prefab for small lightning horizontal element")]
    public GameObject SmallLightningHorizontalSuperPrefab;
    [Tooltip("Prefab for small lightning vertical element")]
    public GameObject m_SmallLightningVerticalSuperPrefab;
	[Tooltip("Prefab for fire spark element")]
    public GameObject m_FireSparkSuperPrefab;
    [Tooltip("Prefab for fire ring element")]
    public GameObject m_FireRingSuperPrefab;
    [Tooltip("Prefab for sphere of fire element")]
    public GameObject m_FireSphereSuperPrefab;
    [Tooltip("Prefab for big lightning horizontal element")]
    public GameObject m_BigLightningHorizontalSuperPrefab;
    [Tooltip("Prefab for big lightning vertical element")]
    public GameObject m_BigLightningVerticalSuperPrefab;
    [Tooltip("Prefab for two star bonus swap")]
    public GameObject m_TwoStarBonusSuperPrefab;

    /// <summary>
    /// Each of these prefabs is instantiated by its own builder. The bonus star, small star and
    /// light star share the m_GameObjectsView layer, while stone, bear, granite, diamond, pearl
    /// bank and the multi-level stone go under m_staticGameObjects.
    /// </summary>
    [Header("Game special elements prefabs")]
    [Tooltip("Prefab for stone")]
    public GameObject m_StonePrefab;
    [Tooltip("Prefab for balloon")]
    public GameObject m_BalloonPrefab;
    [Tooltip("Prefab for weight")]
    public GameObject m_WeightPrefab;
    [Tooltip("Prefab for bear")]
    public GameObject m_BearPrefab;
    [Tooltip("Prefab for lamp")]
    public GameObject m_LampPrefab;
    [Tooltip("Prefab for Bonus Star")]
    public GameObject m_StarPrefab;
    [Tooltip("Prefab for Small Bonus Star")]
    public GameObject m_SmallStarPrefab;
    [Tooltip("Prefab for Light Star")]
    public GameObject m_LightStarPrefab;
    [Tooltip("Prefab for Granite")]
    public GameObject m_GranitePrefab;
    [Tooltip("Prefab for Diamond")]
    public GameObject m_DiamondPrefab;
    [Tooltip("Prefab for Sand")]
    public GameObject m_SandPrefab;
    [Tooltip("Prefab for Crystall Ball")]
    public GameObject m_CrystallBallPrefab;
    [Tooltip("Prefab for PearlBank")]
    public GameObject m_PearlBankPrefab;
    [Tooltip("Prefab for Bee")]
    public GameObject m_BeePrefab;

    [Tooltip("Prefab for Multi Level Stone element")]
    public GameObject m_multiLevelStonePrefab;
    [Tooltip("Prefab for flower element")]
    public GameObject m_FlowerPrefab;
    
    [Tooltip("Prefab for gift element")]
    public GameObject m_GiftPrefab;

    /// <summary>
    /// The sand bank prefab must carry GameElementSandBankView. Its builder sets the model but
    /// calls no Init and keeps the prefab's own scale.
    /// </summary>
    [Tooltip("Prefab for sand bank element")] public GameObject m_SandBankPrefab;

    /// <summary>
    /// Carpets and lilies both go under m_CarpetsView, and catchers go under two separate top and
    /// bottom layers. The frame goes under the effect manager's top root rather than under a board
    /// layer.
    /// </summary>
    [Header("Game cell parts prefabs")]
    [Tooltip("Prefab for top catcher")]
    public GameObject m_TopCatcherPrefab;
    [Tooltip("Prefab for bottom catcher")]
    public GameObject m_BottomCatcherPrefab;
    [Tooltip("Prefab for carpet")]
    public GameObject m_CarpetPrefab;
    [Tooltip("Prefab for box")]
    public GameObject m_BoxPrefab;
    [Tooltip("Prefab for Ice")]
    public GameObject m_IcePrefab;
    [Tooltip("Prefab for lily")]
    public GameObject m_LilyPrefab;
    [Tooltip("Prefab for Secrets Box")]
    public GameObject m_SecretsBoxPrefab;
    [Tooltip("Prefab for fence")]
    public GameObject m_FencePrefab;
    [Tooltip("Prefab for chain")]
    public GameObject m_ChainPrefab;
    [Tooltip("Prefab for entry portal")]
    public GameObject m_EntryPortalPrefab;
    [Tooltip("Prefab for exit portal")]
    public GameObject m_ExitPortalPrefab;
    [Tooltip("Prefab for select frame")]
    public GameObject m_framePrefab;
    [Tooltip("Prefab for select frame")]
	public Animator m_SFSelectPrefab;

    /// <summary>
    /// The root of this prefab must carry GeneratorView, whose Init receives the converted step
    /// settings together with the cell's row and column.
    /// </summary>
    [Header("Prefab for generator frame")] 
    public GameObject m_generatorPrefab;

    /// <summary>
    /// CreateChipMovesGameElement chooses one of these by m_colour and parents it under
    /// m_staticGameObjects.
    /// </summary>
    [Header("Prefab for ChipMoves Color Elements")]
    [Tooltip("Prefab for ChipMoves blue element")]
    public GameObject m_blueChipMovesPrefab;
    [Tooltip("Prefab for ChipMoves red element")]
    public GameObject m_redChipMovesPrefab;
    [Tooltip("Prefab for ChipMoves green element")]
    public GameObject m_greenChipMovesPrefab;
    [Tooltip("Prefab for ChipMoves yellow element")]
    public GameObject m_yellowChipMovesPrefab;
    [Tooltip("Prefab for ChipMoves black element")]
    public GameObject m_BlackChipMovesPrefab;
    [Tooltip("Prefab for ChipMoves white element")]
    public GameObject m_WhiteChipMovesPrefab;

    [Header("Prefab for Gun Color Elements")]
    [Tooltip("Prefab for Gun")]
    public GameObject m_gunPrefab;

    /// <summary>
    /// The crowd prefab must carry a GameElementBaseView, and its builder counts the statistic from
    /// the model's Level rather than from the description.
    /// </summary>
    [Header("Prefab for crowd ")] [Tooltip("Prefab for crowd")]
    public GameObject m_crowd;

    /// <summary>
    /// Maps each sprite name to its sprite for the colour-level lookup. It is null before the first
    /// load and again after Clear, and SetLevelToColorPrefab tests for that null to decide whether
    /// to load. Keys are the view's SpriteName, an underscore and the level number.
    /// </summary>
    private Dictionary<string, Sprite> m_elementsColor6Sprites;

    /// <summary>
    /// Builds a name-to-sprite lookup from every sprite under Resources "Elements/Elements" and
    /// throws if none are found.
    /// </summary>
    public void LoadGameElemetsSprites()
    {
	    // A new dictionary is made on every call, so loading a second time replaces the lookup
	    // instead of merging into it.
	    m_elementsColor6Sprites = new Dictionary<string, Sprite>();

		// Resources.LoadAll returns every Sprite asset at that Resources path, including each
		// sprite sliced from a single texture. An atlas cut into many sprites therefore yields one
		// dictionary entry per slice.
		Sprite[] sprites = Resources.LoadAll<Sprite>("Elements/Elements");

	    // When nothing is found, the empty dictionary has already been assigned, so the field is
	    // no longer null. A later SetLevelToColorPrefab will not retry the load; it throws its own
	    // missing-sprite exception for the first key it looks up.
	    if (sprites != null && sprites.Length > 0)
	    {
		    foreach (Sprite elementSprite in sprites)
		    {
			    // When sprite names repeat, the first one loaded is kept.
			    if (!m_elementsColor6Sprites.ContainsKey(elementSprite.name))
			    {
				    m_elementsColor6Sprites[elementSprite.name] = elementSprite;
			    }
		    }
	    }
	    else
	    {
		    // This exception also leaves SetLevelToColorPrefab, because that method calls this
		    // loader on first use.
		    throw new MissingReferenceException(" Don't find game elemetns atlas ! Please, check atlas path in ObjectFactory(Line 147) ... ");
	    }
	}

    /// <summary>
    /// Drops the sprite lookup; the next SetLevelToColorPrefab reloads it.
    /// </summary>
    public void Clear()
    {
        // Only the lookup is released. The colour prefabs keep whatever sprite was last written
        // into them until PrepareColorPrefabs runs again.
        m_elementsColor6Sprites = null;
    }

	/// <summary>
	/// The root of one saved level, made of arrays of the description structs below. Fields marked
	/// NonSerialized in those structs are not saved with it, so they have to be filled in at
	/// runtime before the factory reads them.
	/// </summary>
	[Serializable]
	public class GameFieldDescription
	{
		public int m_Version;
		
		/// <summary>
		/// Each entry has the shape CreateCell takes. Its m_namePrefix is not restored with the
		/// level, so the caller supplies it.
		/// </summary>
		public CellDescription[] m_Cells;
		public ElementDescription[] m_Elements;
		/// <summary>
		/// Each entry has the shape CreateGeneratorSlot takes. Its step list and every step's drop
		/// list must be non-null, because both are enumerated without a check.
		/// </summary>
		public GeneratorDescription[] m_Generators;
		public GlobalGeneratorSlotSettings[] m_GlobalGeneratorsSettings;
		public CatcherDescription[] m_Catchers;
		public ChainDescription[] m_Chains;
		public FenceDescription[] m_Fences;
		public LevelSettingsDescription m_levelSettings;
		/// <summary>
		/// Each entry names both an entry cell and an exit cell, and CreatePortal builds only one
		/// end per call.
		/// </summary>
		public PortalDescription[] m_Portals;
		public RandomColorDescription[] m_RandomColors;
		public RandomElementDescription[] m_RandomElements;
		/// <summary>
		/// Reuses RandomColorDescription, the same colour-and-weight pair as m_RandomColors.
		/// </summary>
		public RandomColorDescription[] m_RandomColorsAndBear;
		public TutorialDescription m_Tutorial;

		/// <summary>
		/// Each ice entry carries its own row and column, so CreateIceElement places it on the grid
		/// rather than from an element position.
		/// </summary>
		public IceDescription[] m_Ice;
        public ConveyorCell[] m_Conveyors;
        public WaterLilyCell[] m_WaterLilies;
    }

    /// <summary>
    /// One board cell. m_type decides between a hole and a filled cell in CreateCell, and m_isHole
    /// is read only when m_type is neither. The carpet description is read only for filled cells.
    /// </summary>
    [Serializable]
    public struct CellDescription
    {
        public int m_row;
        public int m_column;
        public bool m_isHole;
        public CellBase.CellType m_type;
        [NonSerialized]
        public string m_namePrefix;
        public CarpetDescription m_CarpetDescription;
    }

	/// <summary>
	/// One description type serves every element kind, and each builder reads only the fields its
	/// kind needs. For example, a bee uses m_colour, while a pearl bank uses m_pearlCount and
	/// ignores the colour.
	/// </summary>
	[Serializable]
	public struct ElementDescription
	{
		/// <summary>
		/// Not saved, so it is zero unless the caller fills it in. The builders use it unchanged as
		/// localPosition, and a zero value puts the element at its layer's origin, which
		/// FromCellPosToXYpos maps to row 0, column 0.
		/// </summary>
		[NonSerialized]
		public Vector2 m_pos;
		public int m_Column;
		public int m_Row;
		public BoxModel.BoxLevels m_BoxLevel;
		public IceModel.IceLevels  m_IceLevel;
		public GameElementBase.ElementType m_type;
		/// <summary>
		/// The type of the element held inside a container. CreateSandElement builds the hidden
		/// element from this field, and SetElementToContainer fills it from the inner element's
		/// m_type.
		/// </summary>
		public GameElementBase.ElementType m_storedType;
		public GameElementColor.Color m_colour;
		public GameElementSuper.SuperElementType m_SuperType;
		public GameElementSand.SandType m_sandType;
		public GameElementGun.GunDescription m_gunDescription; // gun description
		public int m_pearlCount;
		public GameElementChipMoves.ChipMovesLevels m_levelChipMoves;
		// chip moves level
		public GameElementMultilevelStone.StoneLevels
			m_stoneLevel; // multilevel stone level
		public GameElementFlower.FLowerGrade
			m_flowerLevel; // gift flower level
        public GameElementGift.GiftDescription m_giftDescription;
        public GameElementColor.Color m_containerColour;
        /// <summary>
        /// CreateDiamondElement turns a zero here into Level1.
        /// </summary>
        public GameElementDiamond.DiamondLevels m_diamondLevel;

        /// <summary>
        /// Copies the inner element's fields onto a container description, with the inner type
        /// going to m_storedType; the container's own type, position, box and ice levels, diamond
        /// level and gift data stay as they were.
        /// </summary>
        public static void SetElementToContainer(ref ElementDescription boxDescription, ElementDescription elementDescription)
        {
            // boxDescription is passed by ref, so these writes land on the caller's struct, while
            // elementDescription is only a copy. For example, putting a red colour element into a
            // sand description keeps m_type Sand and sets m_storedType to Color6 and m_colour to
            // Red. The inner element's m_sandType and m_containerColour are not carried over
            // either.
            boxDescription.m_storedType = elementDescription.m_type;
			boxDescription.m_SuperType = elementDescription.m_SuperType;
			boxDescription.m_colour = elementDescription.m_colour;
			boxDescription.m_gunDescription = elementDescription.m_gunDescription;
			boxDescription.m_stoneLevel = elementDescription.m_stoneLevel;
			boxDescription.m_levelChipMoves = elementDescription.m_levelChipMoves;
			boxDescription.m_pearlCount = elementDescription.m_pearlCount;
			boxDescription.m_flowerLevel = elementDescription.m_flowerLevel;
        }
	}



	/// <summary>
	/// One generator step: the turn that becomes m_turnToApply, and the weighted list of elements
	/// it may drop. Because the struct holds a List, a plain struct copy shares that list with the
	/// original, and Copy gives the new value its own list.
	/// </summary>
	[Serializable]
	public struct GeneratorStepElementDescription
	{
		public int m_Turn;
		public List<GeneratorDropElementDescription> m_DropElements;

		/// <summary>
		/// Makes a new list so that adding to or removing from the copy's drop list leaves the
		/// original alone; m_DropElements must not be null.
		/// </summary>
		public GeneratorStepElementDescription Copy()
		{
			GeneratorStepElementDescription returnValue = new GeneratorStepElementDescription();
			returnValue.m_Turn = m_Turn;
			returnValue.m_DropElements = new List<GeneratorDropElementDescription>();
			
			foreach (var dropElement in m_DropElements)
			{
				// The drop entries are structs, so Add stores copies of their values and the two
				// lists hold independent entries.
				returnValue.m_DropElements.Add(dropElement);
			}

			return returnValue;
		}
	}

	/// <summary>
	/// A generator cell and its steps. CreateGeneratorSlot converts the steps in list order and
	/// places the view from m_Row and m_Column.
	/// </summary>
	[Serializable]
	public struct GeneratorDescription
	{
		public int m_Column;
		public int m_Row;
		public List<GeneratorStepElementDescription> m_StepElements;
	}

	/// <summary>
	/// Copied whole into the slot settings' ContainerDescription; this factory reads none of its
	/// fields.
	/// </summary>
	[Serializable]
	public struct GeneratorContainerElementDescription
	{
		public GameElementBase.ElementType ContainerType;
		public GameElementColor.Color ContainerColor;
	}
	
	/// <summary>
	/// One weighted drop option. CreateGeneratorSlotSettingsElement copies every field unchanged,
	/// renaming some, and checks none of them. A MinDropSteps larger than MaxDropSteps, or a
	/// negative weight, is passed through as given.
	/// </summary>
	[Serializable]
	public struct GeneratorDropElementDescription
	{
		public int m_Weight;
		public GameElementBase.ElementType m_ElementType;
		public GameElementColor.Color m_ElementColor;
		public GameElementSuper.SuperElementType m_ElementSuperType;
		public BoxModel.BoxLevels m_ElementBoxLevel;
		public GameElementChipMoves.ChipMovesLevels m_chipLevel;
		public GameElementMultilevelStone.StoneLevels
			m_stoneLevel;
		public GameElementFlower.FLowerGrade
			m_flowerLevel;
		public int MinDropSteps;
		public int MaxDropSteps;
		public int ForceOrderId;
		public GeneratorContainerElementDescription ContainerDescription;
	}

	/// <summary>
	/// Decides which catcher objects a cell gets: CreateCatcher makes a top one, a bottom one or
	/// both from these flags.
	/// </summary>
	[Serializable]
	public struct CatcherDescription
	{
		public int m_Column;
		public int m_Row;
		public bool m_HasTopCatcher;
		public bool m_HasBottomCatcher;
	}

	[Serializable]
	public struct BoxDescription
	{
		public BoxModel.BoxLevels m_Level;
	}

	[Serializable]
	public struct CarpetDescription
	{
		public CarpetModel.CarpetLevels m_Level;
	}
	
	/// <summary>
	/// A chain between two cells given by row and column. CreateChain places it at their midpoint
	/// and makes nothing for level None.
	/// </summary>
	[Serializable]
	public struct ChainDescription
	{
		public ChainModel.ChainLevels m_Level;
		public int m_FirstElementRow;
		public int m_FirstElementColumn;
		public int m_SecondElementRow;
		public int m_SecondElementColumn;
	}
	
	/// <summary>
	/// A fence between two cells. CreateFence places it at their midpoint and turns its background
	/// when the cells share a column but differ in row.
	/// </summary>
	[Serializable]
	public struct FenceDescription
	{
		public FenceModel.FenceType m_Type;
		public int m_FirstElementRow;
		public int m_FirstElementColumn;
		public int m_SecondElementRow;
		public int m_SecondElementColumn;
	}
	
	[Serializable]
	public struct IceDescription
	{
		public IceModel.IceLevels m_Level;
		public int m_row;
		public int m_column;
	}
	
	[Serializable]
	public struct GraniteDescription
	{
		public GraniteModel.GraniteLevels m_Level;
	}
	
	/// <summary>
	/// Holds both ends of a portal pair in one value. The two NonSerialized flags choose which end
	/// CreatePortal builds, so building both ends takes two calls: one with m_IsEntry set and one
	/// with m_IsExit set.
	/// </summary>
	[Serializable]
	public struct PortalDescription
	{
		public int m_EntryRow;
		public int m_EntryColumn;
		public int m_ExitRow;
		public int m_ExitColumn;
		[NonSerialized]
		public bool m_IsEntry;
		[NonSerialized]
		public bool m_IsExit;
	}

	[Serializable]
	public struct LevelSettingsDescription
	{
		public LevelType m_Type;
		public int m_Turns;
		public int _introBonuses;
		public int m_turnsToUpturn;
		public int m_LightStarsCount;
		public int m_BeeCount;
		public int m_BearCount;
		//  quantity of bear
		public TargetDescription[] m_targets;
		public int m_IndexOfTier;
		public IntroductoryBonusesController.Match3StartingBonusType m_MostEffectiveIntroBonus;
		public bool m_IsPlaceStarNearTarget;

		public enum LevelType
		{
			TurnsLimit,
			None_OldTimer,
			Sand
		}
	}

	[Serializable]
	public struct RandomColorDescription
	{
		public GameElementColor.Color m_color;
		public int m_weight;
	}

	[Serializable]
	public struct RandomElementDescription
	{
		public ElementDescription Description;
		public int Quantity;
	}
	
	[Serializable]
	public struct TargetDescription
	{
		public int m_quantity;
		public TargetBase.Type m_type;
		public GameElementColor.Color m_color;
	}
	
	[Serializable]
	public struct TutorialDescription
	{
		public TutorialStepDescription[] m_Steps;
		public StarMonitorSettingsDescription[] m_Monitors;
		public TutorialGlobalSettingsDescription m_GlobalSettings;
	}

	[Serializable]
	public struct TutorialGlobalSettingsDescription
	{
		public TutorialBonusActivityDescription[] m_BonusesActivity;

		[Serializable]
		public struct TutorialBonusActivityDescription
		{
			public BonusActivityModel.BonusType m_BonusType;
			public bool m_IsActive;
			public bool m_RestoreEveryLaunch;
			public bool m_ShowTutorial;
			public string m_TutorialLocalizationKey;
		}
	}
	
	[Serializable]
	public struct TutorialStepDescription
	{
		public string m_GameStepId;
		public bool m_CreateFade;
		public TutorialStepDialogDescription m_Dialog;
		public string m_AnalyticsId;
		public bool m_PressToContinue;
		public TutorialGameStepElementModel.TutorialGameStepElementHighlightedObjectType[] m_HighlightedObjects;
		public TutorialSingleArrowDescription[] m_SingleArrows;
		public TutorialDoubleArrowDescription[] m_DoubleArrows;
		public TutorialHighlightedCellDescription[] m_HighlightedCells;

		[Serializable]
		public struct TutorialStepDialogDescription
		{
			public string m_LocalizationId;
			public string m_PreviewText;
			public float m_PercentX;
			public float m_PercentY;
			public bool m_flip;
        }

		[Serializable]
		public struct TutorialSingleArrowDescription
		{
			public TutorialGameSingleArrowView.TutorialSingleArrowType m_Side;
			public int m_RowToPoint;
			public int m_ColumnToPoint;
			public bool m_ClickFinger;
        }

		[Serializable]
		public struct TutorialDoubleArrowDescription
		{
			public int m_FirstElementX;
			public int m_FirstElementY;
			public int m_SecondElementX;
			public int m_SecondElementY;
        }

		[Serializable]
		public struct TutorialHighlightedCellDescription
		{
			public TutorialGameHighlightedCellView.HighlightedCellType m_CellType;
			public int m_CellRow;
			public int m_CellColumn;
        }
    }

	[Serializable]
	public struct StarMonitorSettingsDescription
	{
		public int m_GameStepId;
		public bool m_CreateFade;
		public TutorialMonitorDialogDescription m_Dialog;
		public string m_AnalyticsId;
		public bool m_PressToContinue;

		[Serializable]
		public struct TutorialMonitorDialogDescription
		{
			public string m_LocalizationId;
			public string m_PreviewText;
        }
    }

	//Game elements color 6
	public virtual void PrepareColorPrefabs()
	{
		// Reads the six colour levels from the game controller and writes the matching sprite into
		// each colour prefab, in the order blue, green, red, yellow, black, white. A missing
		// sprite throws part way through. For example, if the green sprite is absent, blue is
		// already updated and red through white keep their old sprites.
		GameController controller = GameControllerBase.Instance;
		SetLevelToColorPrefab(m_blueColorPrefab, controller.BlueElementLevel);
		SetLevelToColorPrefab(m_greenColorPrefab, controller.GreenElementLevel);
		SetLevelToColorPrefab(m_redColorPrefab, controller.RedElementLevel);
		SetLevelToColorPrefab(m_yellowColorPrefab, controller.YellowElementLevel);
		SetLevelToColorPrefab(m_BlackColorPrefab, controller.BlackElementLevel);
		SetLevelToColorPrefab(m_WhiteColorPrefab, controller.WhiteElementLevel);
	}

	/// <summary>
	/// Changes a prefab asset, not an instance. The sprite is looked up by the prefab's SpriteName
	/// combined with the given level.
	/// </summary>
	protected void SetLevelToColorPrefab(GameObject gameColorElementPrefab,
		GameElementColor.Level colorElementLevel)
	{
		// Sprites load on first use, so PrepareColorPrefabs works without an earlier
		// LoadGameElemetsSprites call, and again after Clear.
		if (m_elementsColor6Sprites == null)
		{
			LoadGameElemetsSprites();
		}

		// GetComponent returns null when the prefab root has no GameElementColorView, and reading
		// SpriteName then throws. Every colour prefab therefore needs that component on its root.
		GameElementColorView gameElement = gameColorElementPrefab.GetComponent<GameElementColorView>();
		// The key is the view's SpriteName plus the numeric level, e.g. base "blue" at level 2
		// gives "blue_2".
		string spriteName = $"{gameElement.SpriteName}_{(int)colorElementLevel}";

		// The level enum is cast to int to build the key, so the enum's numeric values must match
		// the numbers used in the sprite names.
		if (m_elementsColor6Sprites.ContainsKey(spriteName))
		{
			// Writes to the prefab asset itself, so every later Instantiate of that colour gets
			// the level sprite; it has to run before the board is built.
			gameElement.m_Background.sprite = m_elementsColor6Sprites[spriteName];
		}
		else
		{
			// The message names the exact key that was missing, which shows which colour and level
			// pair failed.
			throw new MissingReferenceException($"Not found element sprite - {spriteName} ! Check element sprite name or elements atlas ... ");
		}
	}

	//Elements and cells
	public GameElementBaseView CreateGameElement(ElementDescription descr)
    {
        // The result is null for Empty, for any type without a case here, and when a builder
        // declines its input, such as a box with level None or a secrets box with no container
        // colour, so callers must accept null. Statistics are counted inside each builder, not
        // here.
        GameElementBaseView gameElement = null;
        switch (descr.m_type)
        {
            case GameElementBase.ElementType.Empty:
                gameElement = CreateEmptyGameElement(descr);
                break;
            case GameElementBase.ElementType.Color6:
                gameElement = CreateColourGameElement(descr);
                break;
            case GameElementBase.ElementType.Stone:
                gameElement = CreateStoneGameElement(descr);
                break;
            case GameElementBase.ElementType.Box:
                gameElement = CreateBox(descr);
                break;
            case GameElementBase.ElementType.Super:
                gameElement = CreateSuperGameElement(descr);
                break;
            case GameElementBase.ElementType.Balloon:
                gameElement = CreateBalloonGameElement(descr);
                break;
            case GameElementBase.ElementType.Weight:
                gameElement = CreateWeightGameElement(descr);
                break;
            case GameElementBase.ElementType.Lamp:
                gameElement = CreateLampGameElement(descr);
                break;
            case GameElementBase.ElementType.StarBonus:
                gameElement = CreateBonusStarGameElement(descr);
                break;
            // Random colour and random colour-and-bear are handed to the random colours
            // controller, and this method returns whatever it builds. The factory counts nothing
            // for them itself.
            case GameElementBase.ElementType.RandomColor:
                gameElement = CreateRandomColorGameElement(descr);
                break;
            case GameElementBase.ElementType.RandomElement:
                gameElement = CreateRandomElement(descr);
                break;
            case GameElementBase.ElementType.SecretsBox:
                gameElement = CreateSecretsBoxElement(descr);
                break;
            case GameElementBase.ElementType.RandomColorAndBear:
                gameElement = CreateRandomColorAndBearGameElement(descr);
                break;
            case GameElementBase.ElementType.Granite:
	            gameElement = CreateGraniteElement(descr);
	            break;
			case GameElementBase.ElementType.Diamond:
	            gameElement = CreateDiamondElement(descr);
	            break;
			case GameElementBase.ElementType.Sand:
	            gameElement = CreateSandElement(descr);
	            break;
			case GameElementBase.ElementType.CrystalBall:
	            gameElement = CreateCrystallBallElement(descr);
	            break;
			case GameElementBase.ElementType.Gun:
	            gameElement = CreateGunElement(descr);
	            break;
			case GameElementBase.ElementType.PearlBank:
				gameElement = CreatePearlBankElement(descr);
				break;
			case GameElementBase.ElementType.Bee:
				gameElement = CreateBeeElement(descr);
				break;
			case GameElementBase.ElementType.Bear:
				gameElement = CreateBearGameElement(descr);
				break;
			case GameElementBase.ElementType.ChipMoves:
				gameElement = CreateChipMovesGameElement(descr);
				break;
			case GameElementBase.ElementType.MultilevelStone:
				gameElement = CreateMultiStoneElement(descr);
				break;
			case GameElementBase.ElementType.Flower:
				gameElement = CreateFlowerElement(descr);
				break;
            case GameElementBase.ElementType.Gift:
                gameElement = CreateGiftElement(descr);
                break;
            case GameElementBase.ElementType.SandBank:
                gameElement = CreateSandBankElement(descr);
                break;
            case GameElementBase.ElementType.Crowd:
                gameElement = CreateCrowdElement(descr);
                break;
        }

        return gameElement;
    }

	/// <summary>
	/// Empty produces no view at all, the same null that an unknown type produces.
	/// </summary>
	private GameElementBaseView CreateEmptyGameElement(ElementDescription descr)
    {
	    return null;
    }

    /// <summary>
    /// Colour elements go under m_GameObjectsView, while stones, bears, chip moves and other static
    /// pieces go under m_staticGameObjects.
    /// </summary>
    private GameElementBaseView CreateColourGameElement(ElementDescription descr)
    {
        GameObject newGo = null;
        switch (descr.m_colour)
        {
            case GameElementColor.Color.Blue:
                // PrepareColorPrefabs has already given the prefab its level sprite, so the copy
                // shows that sprite with no further work here.
                newGo = Instantiate(m_blueColorPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementColor.Color.Green:
                newGo = Instantiate(m_greenColorPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementColor.Color.Red:
                newGo = Instantiate(m_redColorPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementColor.Color.Yellow:
                newGo = Instantiate(m_yellowColorPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementColor.Color.Black:
	            newGo = Instantiate(m_BlackColorPrefab, UiController.Instance.m_GameObjectsView.transform);
	            break;
            case GameElementColor.Color.White:
	            newGo = Instantiate(m_WhiteColorPrefab, UiController.Instance.m_GameObjectsView.transform);
	            break;
		}

        // A colour outside the six listed leaves no prefab; the error is logged and null returned,
        // so nothing is counted.
        if (newGo != null)
        {
            newGo.transform.localPosition = descr.m_pos;
            // Instantiate with a parent keeps the prefab's local transform, so the scale is forced
            // to one here and the position is taken from the description.
            newGo.transform.localScale = Vector3.one;
            GameElementColorView gameColorElement = newGo.GetComponent<GameElementColorView>();
            // The view's model carries only the colour; no row or column is set on it.
            gameColorElement.Initialize(new GameElementColor {m_Color = descr.m_colour});
            // The key depends on the colour alone, so each colour has its own count. For example,
            // two reds and a blue give red 2 and blue 1.
            string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_colour);
            AddToStatistic(key);
            return gameColorElement;
		}
        else
        {
            Debug.LogError("Tried to create color element with no color");
            return null;
        }
    }

    /// <summary>
    /// Only the row and column are passed on; m_pos from the description is not.
    /// </summary>
    public virtual GameElementBaseView CreateRandomColorGameElement(ElementDescription descr)
    {
        return GameControllerBase.RandomColorsController.GenerateRandomColorElement(descr.m_Row, descr.m_Column);
    }

    public virtual GameElementBaseView CreateRandomElement(ElementDescription rcDescr)
    {
        // Takes a generated description and keeps only the cell slot from the placeholder (row,
        // column and position), then builds it as an ordinary element; the placeholder itself is
        // never counted.
        ElementDescription descr = GameControllerBase.RandomElementController.GetRandomDescription;
        descr.m_Column = rcDescr.m_Column;
        descr.m_Row = rcDescr.m_Row;
        descr.m_pos = rcDescr.m_pos;
        return CreateGameElement(descr);
    }

    /// <summary>
    /// The same hand-off as a random colour, with false as the third argument.
    /// </summary>
    public virtual GameElementBaseView CreateRandomColorAndBearGameElement(ElementDescription descr)
    {
	    return GameControllerBase.RandomColorsController.GenerateRandomColorAndBearElement(descr.m_Row, descr.m_Column, false);
    }

    /// <summary>
    /// The stone view gets a fresh GameElementStone model, and the key comes from the element type,
    /// so all stones share one count.
    /// </summary>
    private GameElementBaseView CreateStoneGameElement(ElementDescription descr)
    {
        GameObject newGo = Instantiate(m_StonePrefab,UiController.Instance.m_staticGameObjects.transform);
        newGo.transform.localPosition = descr.m_pos;
        newGo.transform.localScale = Vector3.one;
        GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
        GameElementStone model = new GameElementStone();
        gameElement.ElementModel = model;
        string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
        AddToStatistic(key);
        return gameElement;
    }

	/// <summary>
	/// Unlike the colour path, an unlisted SuperElementType leaves newGo null. The first line after
	/// the switch then throws a NullReferenceException instead of returning null.
	/// </summary>
	private GameElementBaseView CreateSuperGameElement(ElementDescription descr)
    {
        GameObject newGo = null;
        switch (descr.m_SuperType)
        {
            case GameElementSuper.SuperElementType.BigLightning_h:
                newGo = Instantiate(m_BigLightningHorizontalSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.BigLightning_v:
                newGo = Instantiate(m_BigLightningVerticalSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.FireRing:
                newGo = Instantiate(m_FireRingSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.FireSpark:
                newGo = Instantiate(m_FireSparkSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.SphereOfFire:
                newGo = Instantiate(m_FireSphereSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.SmallLightning_h:
                newGo = Instantiate(SmallLightningHorizontalSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.SmallLightning_v:
                newGo = Instantiate(m_SmallLightningVerticalSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
            case GameElementSuper.SuperElementType.TwoStarBonus:
                newGo = Instantiate(m_TwoStarBonusSuperPrefab, UiController.Instance.m_GameObjectsView.transform);
                break;
        }
        
        newGo.transform.localPosition = descr.m_pos;
        newGo.transform.localScale = Vector3.one;
        GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
        GameElementSuper model = new GameElementSuper();
        model.m_SuperElementType = descr.m_SuperType;
        gameElement.ElementModel = model;
        // The key comes from the super type, so each super kind is counted separately.
        string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_SuperType);
        AddToStatistic(key);
        return gameElement;
    }

	/// <summary>
	/// Same steps as the stone, but under m_GameObjectsView. All balloons share one count keyed by
	/// type.
	/// </summary>
	private GameElementBaseView CreateBalloonGameElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_BalloonPrefab, UiController.Instance.m_GameObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
		GameElementBalloon model = new GameElementBalloon();
		gameElement.ElementModel = model;
        string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
        AddToStatistic(key);
		return gameElement;
	}
	
	/// <summary>
	/// Same steps as the balloon, with a fresh weight model and one shared count for all weights.
	/// </summary>
	private GameElementBaseView CreateWeightGameElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_WeightPrefab, UiController.Instance.m_GameObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
		GameElementWeight model = new GameElementWeight();
		gameElement.ElementModel = model;
        string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
        AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// The bear model gets the cell's row and column, unlike the stone and balloon models, which
	/// get neither.
	/// </summary>
	protected virtual GameElementBaseView CreateBearGameElement(ElementDescription descr)
	{
		var newGo = Instantiate(m_BearPrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
		GameElementBear model = new GameElementBear();
		model.m_Row = descr.m_Row;
		model.m_Column = descr.m_Column;
		gameElement.ElementModel = model;
		// The bear is added to the bears controller as soon as it is built; the cast needs the
		// prefab to carry GameElementBearView.
		GameControllerBase.BearsController.Add((GameElementBearView) gameElement);
        string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
        AddToStatistic(key);
		return gameElement;
	}
	
	protected virtual GameElementBaseView CreateChipMovesGameElement(ElementDescription descr)
	{
		GameObject newGo;
		switch (descr.m_colour)
		{
			// None and unknown colours throw, unlike plain colour elements, which log and return
			// null.
			case GameElementColor.Color.None:
				throw new ArgumentOutOfRangeException();
			case GameElementColor.Color.Blue:
				newGo = Instantiate(m_blueChipMovesPrefab, UiController.Instance.m_staticGameObjects.transform);
				break;
			case GameElementColor.Color.Green:
				newGo = Instantiate(m_greenChipMovesPrefab, UiController.Instance.m_staticGameObjects.transform);
				break;
			case GameElementColor.Color.Red:
				newGo = Instantiate(m_redChipMovesPrefab, UiController.Instance.m_staticGameObjects.transform);
				break;
			case GameElementColor.Color.Yellow:
				newGo = Instantiate(m_yellowChipMovesPrefab, UiController.Instance.m_staticGameObjects.transform);
				break;
			case GameElementColor.Color.Black:
				newGo = Instantiate(m_BlackChipMovesPrefab, UiController.Instance.m_staticGameObjects.transform);
				break;
			case GameElementColor.Color.White:
				newGo = Instantiate(m_WhiteChipMovesPrefab, UiController.Instance.m_staticGameObjects.transform);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
		
		// Position comes only from the description; the scale is left as the prefab has it.
		newGo.transform.localPosition = descr.m_pos;
		// The prefab must carry GameElementChipMovesView. The model is built from the whole
		// description, Init runs only after it is assigned, and the key is generated from the
		// model rather than from a description field.
		GameElementChipMovesView gameElement = newGo.GetComponent<GameElementChipMovesView>();
		GameElementChipMoves model = new GameElementChipMoves(descr);
		gameElement.ElementModel = model;
		gameElement.Init();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(model);
		AddToStatistic(key);
		return gameElement;
	}
	
	/// <summary>
	/// The model receives only m_stoneLevel, and the key uses the same level, so each stone level
	/// has its own count. Unlike the plain stone, the scale is not reset.
	/// </summary>
	protected virtual GameElementBaseView CreateMultiStoneElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_multiLevelStonePrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		GameElementMultilevelStoneView gameElement = newGo.GetComponent<GameElementMultilevelStoneView>();
		GameElementMultilevelStone model = new GameElementMultilevelStone(descr.m_stoneLevel);
		gameElement.ElementModel = model;
		gameElement.Init();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_stoneLevel);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// The model is built from the whole description. The key combines type and colour, so flowers
	/// of different colours are counted separately.
	/// </summary>
	protected virtual GameElementBaseView CreateFlowerElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_FlowerPrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		GameElementFlowerView gameElement = newGo.GetComponent<GameElementFlowerView>();
		GameElementFlower model = new GameElementFlower(descr);
		gameElement.ElementModel = model;
		gameElement.Init();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type, descr.m_colour);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// Gifts go under their own m_giftObjectsView layer. The model is built from the whole
	/// description, Init runs after it, and the key combines type and colour.
	/// </summary>
	protected virtual GameElementGiftView CreateGiftElement(ElementDescription descr)
    {
	    GameObject newGo = Instantiate(m_GiftPrefab, UiController.Instance.m_giftObjectsView.transform);
	    newGo.transform.localPosition = descr.m_pos;
	    GameElementGiftView gameElement = newGo.GetComponent<GameElementGiftView>();
	    GameElementGift model = new GameElementGift(descr);
	    gameElement.ElementModel = model;
	    gameElement.Init();
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type, descr.m_colour);
	    AddToStatistic(key);
	    return gameElement;
    }

	/// <summary>
	/// The model needs nothing from the description; only the position and type are read.
	/// </summary>
	protected virtual GameElementSandBankView CreateSandBankElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_SandBankPrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		GameElementSandBankView gameElement = newGo.GetComponent<GameElementSandBankView>();
		GameElementSandBank model = new GameElementSandBank();
		gameElement.ElementModel = model;
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// Lamps go under m_lampObjectsView, and the view gets its model through Initialize instead of
	/// by setting ElementModel.
	/// </summary>
	protected virtual GameElementBaseView CreateLampGameElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_LampPrefab, UiController.Instance.m_lampObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementLampView gameElement = newGo.GetComponent<GameElementLampView>();
		gameElement.Initialize(new GameElementLamp());
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		// The lamp is added to the lamps controller after it is counted.
		GameControllerBase.LampsController.AddLamp(gameElement);
		return gameElement;
	}

	/// <summary>
	/// The model reads the description, and the key comes from model.Level, so the counted level is
	/// whatever the model derived.
	/// </summary>
	private GameElementBaseView CreateGraniteElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_GranitePrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
		GraniteModel model = new GraniteModel(descr);
		gameElement.ElementModel = model;
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(model.Level);
		AddToStatistic(key);
		return gameElement;
	}

    /// <summary>
    /// The model gets the row and column, and the key comes from model.Level. Unlike most element
    /// builders, this one is not virtual.
    /// </summary>
    protected GameElementBaseView CreateCrowdElement(ElementDescription descr)
    {
	    GameObject newGo = Instantiate(m_crowd, UiController.Instance.m_staticGameObjects.transform);
	    newGo.transform.localPosition = descr.m_pos;
	    newGo.transform.localScale = Vector3.one;
	    GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
	    GameElementCrowd model = new GameElementCrowd(descr.m_Row, descr.m_Column);
	    gameElement.ElementModel = model;
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(model.Level);
	    
	    AddToStatistic(key);
        // Only registers with the crowd controller when both the game controller and the crowd
        // controller exist.
        if (GameControllerBase.Instance != null && GameControllerBase.CrowdController != null)
        {
            GameControllerBase.CrowdController.AddCrowdCount();
        }

        return gameElement;
    }

	private GameElementBaseView CreateDiamondElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_DiamondPrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementDiamondView gameElement = newGo.GetComponent<GameElementDiamondView>();
		// A zero diamond level is read as level One, so a description that never set
		// m_diamondLevel still builds a one-level diamond.
		GameElementDiamond.DiamondLevels level = descr.m_diamondLevel == 0 ? GameElementDiamond.DiamondLevels.Level1 : descr.m_diamondLevel;
		GameElementDiamond model = new GameElementDiamond(level);
		gameElement.ElementModel = model;
		// Init runs after the model is set. Because the key is taken from the model's Level, a
		// description with a zero diamond level is counted as Level1.
		gameElement.Init();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(model.Level);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// Sand goes under m_sandFillView and wraps a second element built from the same description.
	/// </summary>
	protected virtual GameElementBaseView CreateSandElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_SandPrefab, UiController.Instance.m_sandFillView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
		gameElement.ElementModel = new GameElementSand(descr);
		// The cast throws an InvalidCastException if the prefab's view is not a
		// GameElementSandView.
		GameElementSandView sandElement = (GameElementSandView) gameElement;

		// The sand tile builds the element stored beneath it from m_storedType, with the box level
		// forced to None so that part is never rebuilt as a box.
		var elementDescr = new ElementDescription
		{
			m_type = descr.m_storedType,
			m_SuperType = descr.m_SuperType,
			m_colour = descr.m_colour,
			m_BoxLevel = BoxModel.BoxLevels.None,
			m_pos = descr.m_pos,
			m_Row = descr.m_Row,
			m_Column = descr.m_Column,
			m_levelChipMoves = descr.m_levelChipMoves,
			m_stoneLevel = descr.m_stoneLevel,
			m_flowerLevel = descr.m_flowerLevel
		};

		// The inner element is created through CreateGameElement, so it is counted in the
		// statistics apart from the sand itself.
		sandElement.SpawnedElement = CreateGameElement(elementDescr);
		// When the inner result is null, as it is for an Empty stored type, the reparenting below
		// is skipped.
		if (sandElement.SpawnedElement != null)
		{
			// The stored element is moved under the sand view at sibling index 0 so it draws
			// behind the sand, and its scale is reset after the reparent.
			sandElement.SpawnedElement.transform.SetParent(sandElement.transform);
			// SetParent with one argument keeps the world position, so the inner element stays
			// where its own layer placed it, and only its order and scale change.
			sandElement.SpawnedElement.transform.SetSiblingIndex(0);
			sandElement.SpawnedElement.transform.localScale = Vector3.one;
		}
		// The sand's own count is added after the inner element's. For example, m_storedType
		// Color6 with m_colour Red adds one to the red key and one to the sand key, so one cell
		// adds two counts.
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// The model needs nothing from the description. The crystal ball goes under m_GameObjectsView
	/// and is counted by type.
	/// </summary>
	private GameElementBaseView CreateCrystallBallElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_CrystallBallPrefab, UiController.Instance.m_GameObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementCrystalBallView gameElement = newGo.GetComponent<GameElementCrystalBallView>();
		gameElement.ElementModel = new GameElementCrystalBall();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// Guns go under m_gunObjectsView. The model is built from m_gunDescription, and Init runs
	/// after it is set.
	/// </summary>
	protected GameElementBaseView CreateGunElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_gunPrefab, UiController.Instance.m_gunObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementGunView gameGunElement = newGo.GetComponent<GameElementGunView>();
		gameGunElement.ElementModel = new GameElementGun(descr.m_gunDescription);
		gameGunElement.Init();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gameGunElement;
	}

	/// <summary>
	/// The model takes m_pearlCount, but the key uses only the type, so pearl banks with different
	/// counts share one count.
	/// </summary>
	protected GameElementBaseView CreatePearlBankElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_PearlBankPrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementPearlBankView gamePearlBankElement = newGo.GetComponent<GameElementPearlBankView>();
		gamePearlBankElement.ElementModel = new GameElementPearlBank(descr.m_pearlCount);
		gamePearlBankElement.Init();
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gamePearlBankElement;
	}

	/// <summary>
	/// The model takes m_colour, but the key uses only the type, so bees of every colour share one
	/// count, unlike flowers.
	/// </summary>
	private GameElementBaseView CreateBeeElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_BeePrefab, UiController.Instance.m_GameObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBeeView gameElement = newGo.GetComponent<GameElementBeeView>();
		gameElement.ElementModel = new GameElementBee(descr.m_colour);
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gameElement;
	}

	/// <summary>
	/// The bonus star gets a fresh model with no data from the description, and all bonus stars
	/// share one count keyed by type.
	/// </summary>
	private GameElementBaseView CreateBonusStarGameElement(ElementDescription descr)
	{
		GameObject newGo = Instantiate(m_StarPrefab,	UiController.Instance.m_GameObjectsView.transform);
		newGo.transform.localPosition = descr.m_pos;
		newGo.transform.localScale = Vector3.one;
		GameElementBaseView gameElement = newGo.GetComponent<GameElementBaseView>();
		GameElementBonusStar model = new GameElementBonusStar();
		gameElement.ElementModel = model;
		string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_type);
		AddToStatistic(key);
		return gameElement;
	}

	protected virtual GameElementBoxView CreateBox(ElementDescription descr)
	{
		// A box with level None makes no object and returns null.
		if (descr.m_BoxLevel == BoxModel.BoxLevels.None)
			return null;

		GameObject newGo = Instantiate(m_BoxPrefab, UiController.Instance.m_staticGameObjects.transform);
		newGo.transform.localScale = Vector3.one;
		newGo.transform.localPosition = descr.m_pos;
		GameElementBoxView boxView = newGo.GetComponent<GameElementBoxView>();
		// The model is built from the whole description. The key comes from the box level, so
		// boxes of different levels are counted separately.
		boxView.ElementModel = new BoxModel(descr);
        string key = GameFieldControllerStatsKeyGenerator.GenerateKey(descr.m_BoxLevel);
        AddToStatistic(key);
        // FactoryInit runs after the model is set and the statistic is counted.
        boxView.FactoryInit();
		return boxView;
    }
    
    /// <summary>
    /// Not counted in the statistics and no model is set; the caller gets the bare object.
    /// </summary>
    public GameObject CreateSmallStarGameElement(Vector3 position)
	{
		// Placed at the given local position under m_GameObjectsView, not through the cell grid.
		GameObject newGo = Instantiate(m_SmallStarPrefab, UiController.Instance.m_GameObjectsView.transform);
		newGo.transform.localPosition = position;
		newGo.transform.localScale = Vector3.one;

		return newGo;
	}

    /// <summary>
    /// The position is given directly rather than derived from row and column, and nothing is
    /// counted.
    /// </summary>
    public LightStarView CreateLightStarGameElement(Vector3 position)
    {
	    GameObject newGo = Instantiate(m_LightStarPrefab, UiController.Instance.m_GameObjectsView.transform);
	    LightStarView gameElement = newGo.GetComponent<LightStarView>();
	    newGo.transform.localPosition = position;
	    newGo.transform.localScale = Vector3.one;
	    return gameElement;
    }

    public CellView CreateCell(CellDescription cellDescr)
    {
        // Cells go under m_cellViewRoot, and their position is set at the end from the grid.
        GameObject newGo = Instantiate(m_cellViewPrefab, UiController.Instance.m_cellViewRoot.transform);
        newGo.transform.localScale = Vector3.one;
        CellView cell = newGo.GetComponent<CellView>();
        if (cell == null)
        {
            Debug.Log("yoba");
        }
        // Starts with no element view; elements are attached later.
        cell.ElementView = null;

        // Hole gets a CellHole and no carpet, while Fill gets a CellFill and a carpet attempt.
        // Both models carry the row and column.
        switch (cellDescr.m_type)
        {
            case CellBase.CellType.Hole:
                var model = new CellHole();
                model.m_row = cellDescr.m_row;
                model.m_column = cellDescr.m_column;
                cell.CellModel = model;
                break;
            case CellBase.CellType.Fill:
                var model1 = new CellFill();
                model1.m_row = cellDescr.m_row;
                model1.m_column = cellDescr.m_column;
                cell.CellModel = model1;
                // Only filled cells get a carpet, and CreateCarpet returns null when the level is
                // None.
                cell.CarpetView = CreateCarpet(cellDescr);
                break;
            // Cell types other than Hole and Fill fall back to the m_isHole flag.
            default:
                if (cellDescr.m_isHole)
                {
                    var model2 = new CellHole();
                    model2.m_row = cellDescr.m_row;
                    model2.m_column = cellDescr.m_column;
                    cell.CellModel = model2;
                }
                else
                {
                    var model3 = new CellFill();
                    model3.m_row = cellDescr.m_row;
                    model3.m_column = cellDescr.m_column;
                    cell.CellModel = model3;
                    cell.CarpetView = CreateCarpet(cellDescr);
                }

                break;
        }

        // The name uses m_namePrefix, which is NonSerialized, so the caller sets it before this
        // call.
        cell.name = $"{cellDescr.m_namePrefix}_Cell_{cellDescr.m_row}x{cellDescr.m_column}";
        // For example, row 1, column 4 gives (304, 76).
        Vector2 pos = FromCellPosToXYpos(cellDescr.m_row, cellDescr.m_column);
        cell.transform.localPosition = pos;
        return cell;
    }

    public GeneratorSlotSettingsElement CreateGeneratorSlotSettingsElement(GeneratorDropElementDescription descr)
    {
	    // A new settings object is made for each drop entry, so the generator's settings and the
	    // description do not share it.
	    GeneratorSlotSettingsElement returnValue = new GeneratorSlotSettingsElement();
	    returnValue.m_Weight = descr.m_Weight;
	    returnValue.MaxDropSteps = descr.MaxDropSteps;
	    returnValue.MinDropSteps = descr.MinDropSteps;
	    returnValue.ForceOrderId = descr.ForceOrderId;
	    returnValue.m_type = descr.m_ElementType;
	    returnValue.m_colour = descr.m_ElementColor;
 	    returnValue.m_SuperType = descr.m_ElementSuperType;
 	    returnValue.m_BoxLevel = descr.m_ElementBoxLevel;
 	    returnValue.m_ChipLevel = descr.m_chipLevel;
 	    returnValue.m_StoneLevel = descr.m_stoneLevel;
 	    returnValue.m_FlowerGrade = descr.m_flowerLevel;
 	    returnValue.ContainerDescription = descr.ContainerDescription;

 	    return returnValue;
    }

    public GeneratorSlotSettings CreateGeneratorSlotSettings(GeneratorStepElementDescription descr)
    {
	    GeneratorSlotSettings returnValue = new GeneratorSlotSettings();
	    // The step's turn is taken over as is, and each drop element is turned into its own slot
	    // settings in order.
	    returnValue.m_turnToApply = descr.m_Turn;
	    
	    returnValue.m_DropElements = new List<GeneratorSlotSettingsElement>();
	    
	    // m_DropElements must not be null. An empty list produces settings with an empty drop
	    // list.
	    for (int i = 0; i < descr.m_DropElements.Count; i++)
	    {
		    returnValue.m_DropElements.Add(CreateGeneratorSlotSettingsElement(descr.m_DropElements[i]));
        }

        return returnValue;
    }

    public GeneratorView CreateGeneratorSlot(GeneratorDescription descr)
    {
	    List<GeneratorSlotSettings> stepElementsSettings = new List<GeneratorSlotSettings>();
	    
	    // Fails straight away with a clear message rather than letting Instantiate fail on a null
	    // prefab.
	    if (m_generatorPrefab == null)
	    {
		    throw new NullReferenceException("Generator prefab can't be null! Check GameController.prefab in scene ...");
	    }

	    // Generators go under m_GeneratorsView, and the prefab root must carry GeneratorView.
	    GameObject newGo = Instantiate(m_generatorPrefab, UiController.Instance.m_GeneratorsView.transform);
	    GeneratorView generatorView = newGo.GetComponent<GeneratorView>();
	    
	    // Steps keep their description order. For example, two steps with three and one drop
	    // entries give two settings holding three and one elements.
	    foreach (var stepElementDesc in descr.m_StepElements)
	    {
		    stepElementsSettings.Add(CreateGeneratorSlotSettings(stepElementDesc));
	    }
	    
	    // Init gets the full step list before the view is scaled and moved onto its cell.
	    generatorView.Init(stepElementsSettings, descr.m_Row, descr.m_Column);
	    newGo.transform.localScale = Vector3.one;
	    // For example, row 0, column 2 places the generator at (152, 0).
	    newGo.transform.localPosition = FromCellPosToXYpos(descr.m_Row, descr.m_Column);
	    
	    return generatorView;
    }


    public CatcherView CreateCatcher(CatcherDescription descr)
    {
	    CatcherView catcherView = null; 
	    // When both flags are set, two catcher objects are made and both are placed on the cell,
	    // but only the bottom one's view is returned.
	    if (descr.m_HasTopCatcher)
	    {
		    // Top catchers go under m_TopCatchersView and bottom ones under m_BottomCatchersView,
		    // so the two kinds sit in separate layers.
		    GameObject newGo = Instantiate(m_TopCatcherPrefab, UiController.Instance.m_TopCatchersView.transform);
		    catcherView = newGo.GetComponent<CatcherView>();
		    catcherView.transform.localPosition = FromCellPosToXYpos(descr.m_Row, descr.m_Column);
		    catcherView.transform.localScale = Vector3.one;
		    catcherView.m_CatcherDescr = descr;
	    }

	    if (descr.m_HasBottomCatcher)
	    {
		    // The bottom catcher gets its position, scale and description only from the shared
		    // lines below.
		    GameObject newGo = Instantiate(m_BottomCatcherPrefab, UiController.Instance.m_BottomCatchersView.transform);
		    catcherView = newGo.GetComponent<CatcherView>();
		}

	    // Positioning assumes at least one flag was set, since catcherView is still null
	    // otherwise.
	    Vector2 pos = FromCellPosToXYpos(descr.m_Row, descr.m_Column);
	    catcherView.transform.localPosition = pos;
	    catcherView.transform.localScale = Vector3.one;
	    catcherView.m_CatcherDescr = descr;
		return catcherView;

    }
    
    /// <summary>
    /// Carpets share the m_CarpetsView layer with lilies. The model comes from the carpet
    /// description, and each carpet level is counted separately.
    /// </summary>
    public CarpetView CreateCarpet(CellDescription cellDescription)
    {
	    // Level None makes no carpet.
	    if (cellDescription.m_CarpetDescription.m_Level == CarpetModel.CarpetLevels.None)
		    return null;

	    GameObject newGo = Instantiate(m_CarpetPrefab,UiController.Instance.m_CarpetsView.transform);
	    Vector2 pos = FromCellPosToXYpos(cellDescription.m_row, cellDescription.m_column);
	    newGo.transform.localPosition = pos;
	    newGo.transform.localScale = Vector3.one;
	    // The carpet's model is set through its public m_CarpetModel field rather than through an
	    // ElementModel property.
	    CarpetView carpetView = newGo.GetComponent<CarpetView>();
	    carpetView.m_CarpetModel = new CarpetModel(cellDescription.m_CarpetDescription);
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(cellDescription.m_CarpetDescription.m_Level);
	    AddToStatistic(key);
	    return carpetView;
    }
    
    public virtual ChainView CreateChain(ChainDescription chainDescription)
    {
	    // Level None makes no chain.
	    if (chainDescription.m_Level == ChainModel.ChainLevels.None)
		    return null;

	    // Chains go under m_ChainsView. The model is built from the whole description and handed
	    // over through Initialize, and each chain level is counted separately.
	    GameObject newGo = Instantiate(m_ChainPrefab, UiController.Instance.m_ChainsView.transform);
	    Vector2 firstElementPos = FromCellPosToXYpos(chainDescription.m_FirstElementRow, chainDescription.m_FirstElementColumn);
	    Vector2 secondElementPos = FromCellPosToXYpos(chainDescription.m_SecondElementRow, chainDescription.m_SecondElementColumn);
        // The chain sits halfway between its two cells, e.g. (0,0) and (0,76) give (0,38).
        newGo.transform.localPosition = (firstElementPos + secondElementPos) / 2f;
	    newGo.transform.localScale = Vector3.one;
	    ChainView chainView = newGo.GetComponent<ChainView>();
	    chainView.Initialize(new ChainModel(chainDescription));
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(chainDescription.m_Level);
	    AddToStatistic(key);
	    return chainView;
    }
    
    public virtual FenceView CreateFence(FenceDescription fenceDescription)
    {
	    // Type None makes no fence.
	    if (fenceDescription.m_Type == FenceModel.FenceType.None)
		    return null;

	    // Fences go under m_FenceView. For example, cells (1,2) and (2,2) share column 2 and
	    // differ in row, so the midpoint is (152, 114) and the background is turned. Cells (1,2)
	    // and (1,3) keep the prefab's rotation.
	    GameObject newGo = Instantiate(m_FencePrefab, UiController.Instance.m_FenceView.transform);
	    Vector2 firstElementPos = FromCellPosToXYpos(fenceDescription.m_FirstElementRow, fenceDescription.m_FirstElementColumn);
	    Vector2 secondElementPos = FromCellPosToXYpos(fenceDescription.m_SecondElementRow, fenceDescription.m_SecondElementColumn);
	    // The fence is placed at the midpoint of the two cells it separates.
	    newGo.transform.localPosition = (firstElementPos + secondElementPos) / 2f;

	    newGo.transform.localScale = Vector3.one;
	    FenceView fenceView = newGo.GetComponent<FenceView>();
	    fenceView.Initialize(new FenceModel(fenceDescription));

	    // Only a pair that differs in row but shares a column gets a 90 degree background turn;
	    // every other pair keeps the prefab's rotation.
	    if (fenceDescription.m_FirstElementRow != fenceDescription.m_SecondElementRow &&
	        fenceDescription.m_FirstElementColumn == fenceDescription.m_SecondElementColumn)
	    {
		    fenceView.BackgroundImage.rectTransform.localRotation = Quaternion.Euler(new Vector3(0f,0f,90f));
	    }
	    
	    // Each fence type is counted separately.
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(fenceDescription.m_Type);
	    AddToStatistic(key);
	    return fenceView;
    }

    public virtual GameElementBaseView CreateIceElement(IceDescription iceDescr)
    {
      	// Ice at level None makes nothing and is not counted.
      	if (iceDescr.m_Level == IceModel.IceLevels.Kill)
      		return null;

	    // Placed from the ice's own row and column, and the key is built from the whole ice
	    // description.
	    GameObject newGo = Instantiate(m_IcePrefab, UiController.Instance.m_staticGameObjects.transform);
	    newGo.transform.localPosition = FromCellPosToXYpos(iceDescr.m_row, iceDescr.m_column);
	    newGo.transform.localScale = Vector3.one;
	    GameElementIceView gameElement = newGo.GetComponent<GameElementIceView>();
	    IceModel model = new IceModel(iceDescr);
	    gameElement.ElementModel = model;
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(iceDescr);
	    AddToStatistic(key);
	    return gameElement;
    }

    /// <summary>
    /// The lily is parented under the carpets layer and has no model and no statistic.
    /// </summary>
    public GameObject CreateLily(WaterLilyCell description)
    {
	    GameObject newGo = Instantiate(m_LilyPrefab, UiController.Instance.m_CarpetsView.transform);
	    newGo.transform.localPosition = FromCellPosToXYpos(description.Row, description.Column);
	    newGo.transform.localScale = Vector3.one;
	    return newGo;
    }
    
    public virtual GameElementSecretsBoxView CreateSecretsBoxElement(ElementDescription secretsBoxDescription)
    {
	    // A secrets box with no container colour is not created.
	    if (secretsBoxDescription.m_containerColour == GameElementColor.Color.None)
		    return null;

	    // Placed under m_GameObjectsView without a scale reset. The model is built from the whole
	    // description, Init runs after it, and the key comes from the model.
	    GameObject newGo = Instantiate(m_SecretsBoxPrefab, UiController.Instance.m_GameObjectsView.transform);
	    newGo.transform.localPosition = (secretsBoxDescription.m_pos);
	    GameElementSecretsBoxView gameElement = newGo.GetComponent<GameElementSecretsBoxView>();
	    GameElementSecretsBox model = new GameElementSecretsBox(secretsBoxDescription);
	    gameElement.ElementModel = model;
	    gameElement.Init();
	    string key = GameFieldControllerStatsKeyGenerator.GenerateKey(model);
	    AddToStatistic(key);
	    return gameElement;
    }

    public PortalView CreatePortal(PortalDescription portalDescription)
    {
	    Vector2 pos  = Vector2.zero;
	    GameObject newGo = null;
	    // Entry wins over exit when both flags are set. These flags are NonSerialized, so the
	    // caller has to set one before this call or newGo stays null.
	    if (portalDescription.m_IsEntry)
	    {
		    newGo = Instantiate(m_EntryPortalPrefab, UiController.Instance.m_EntryPortalsView.transform);
		    pos = FromCellPosToXYpos(portalDescription.m_EntryRow, portalDescription.m_EntryColumn);
	    }
	    else if (portalDescription.m_IsExit)
	    {
		    newGo = Instantiate(m_ExitPortalPrefab, UiController.Instance.m_ExitPortalsView.transform);
		    pos = FromCellPosToXYpos(portalDescription.m_ExitRow, portalDescription.m_ExitColumn);
	    }
	    
	    newGo.transform.localPosition = pos;
	    newGo.transform.localScale = Vector3.one;
	    // The model gets the whole description, including both ends and the flags.
	    PortalView component = newGo.GetComponent<PortalView>();
	    component.m_PortalModel = new PortalModel(portalDescription);
	    
	    return component;
    }

	/// <summary>
	/// The frame is parented under the effect manager's top root, not under the board.
	/// </summary>
	public GameObject CreateFrame()
	{
		GameObject frame = Instantiate(m_framePrefab, GameControllerBase.EffectManager.m_effectsTopRoot);
		// Only the scale is set; the local position stays as the prefab has it under the effects
		// root.
		frame.transform.localScale = Vector3.one;
		return frame;
	}
	
    public virtual Vector2 FromCellPosToXYpos(int row, int column)
    {
        // Cells sit on a fixed 76-unit grid with column as x and row as y, so row 2, column 3 maps
        // to (228, 152); FromXYposToCellPos must use the same step to stay its inverse.
        Vector2 pos = new Vector2(column * 76, row * 76);
        return pos;
    }

    /// <summary>
    /// Inverse of FromCellPosToXYpos; a subclass that overrides one of the pair has to override the
    /// other with the same cell size.
    /// </summary>
    public virtual void FromXYposToCellPos(Vector2 pos, ref int row, ref int column)
    {
        // Rounds before the integer division so small float drift near a cell origin still lands
        // in that cell: y = 151.6 rounds to 152 and 152 / 76 gives row 2, while truncating 151.6
        // to 151 would give row 1.
        row = (int) Mathf.Round(pos.y) / 76;
        // Integer division truncates toward zero, so small negative coordinates also land in cell
        // 0. For example, x = -10 gives -10 / 76 = 0, while x = -80 gives -1.
        column = (int) Mathf.Round(pos.x) / 76;
    }

    /// <summary>
    /// Every counted piece goes through here, so a subclass can override it to send the counts
    /// elsewhere.
    /// </summary>
    protected virtual void AddToStatistic(string key)
    {
        // Every builder that counts goes through this one call, so
        // GameControllerBase.GameFieldController and its Stats must be reachable whenever such a
        // piece is built.
        GameControllerBase.GameFieldController.Stats.AddToStatistic(key);
    }
}
}
