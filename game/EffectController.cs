/*
 * Spawns the visual effects for board events: chains and fences breaking, ice, box, carpet,
 * granite, stone, diamond, sand, crystal ball, gift, crowd, lamp and bear elements. Each public
 * CreateEffect overload or named Create method picks a serialized prefab from its arguments. Most
 * of them then go through the private CreateEffect helper, which takes an instance from the
 * PrefabPoolManager, parents it, places it and activates it. CacheEffects warms the pools before
 * play, but only for the element types the field's ElementPool lists, and then clears that pool.
 * Awake checks some of the prefab references and throws if one is missing.
 */
using System;
using System.Linq;
using MatchGame;
using UnityEngine;

public class EffectController : MonoBehaviour
{
    /// <summary>
    /// Each count field below is the start size passed to CreateStartPool for its prefab in
    /// CacheEffects, and each defaults to 1. Some counts are shared: m_stoneEffectPoolCount covers
    /// both stone effects, m_FenceExplosionPoolCount covers both fence effects,
    /// m_chipMovesEffectPoolCount covers both the chip and the turn effect, and
    /// _sandSpawnAnimationCount is used for every entry of _sandAnimations.
    /// </summary>
    [SerializeField]
    private int chainHorizontalPoolCount = 1;

    [SerializeField]
    private int chainVerticalPoolCount = 1;

    [SerializeField]
    private int chainSkewLeftPoolCount = 1;

    [SerializeField]
    private int chainSkewRightPoolCount = 1;

    [SerializeField]
    private int ice2PoolCount = 1;

    [SerializeField]
    private int iceKillPoolCount = 1;

    [SerializeField]
    private int chest2PoolCount = 1;

    [SerializeField]
    private int chest1PoolCount = 1;

    [SerializeField]
    private int chestKillPoolCount = 1;

    [SerializeField]
    private int carpet2PoolCount = 1;

    [SerializeField]
    private int carpet1PoolCount = 1;

    [SerializeField]
    private int carpetKillPoolCount = 1;

    [SerializeField]
    private int granite2PoolCount = 1;

    [SerializeField]
    private int graniteKillPoolCount = 1;

    [SerializeField]
    private int _diamondExplosionFirstLevelCount = 1;

    [SerializeField]
    private int _diamondExplosionSecondLevelCount = 1;

    [SerializeField]
    private int _diamondExplosiodThirdLevelCount = 1;

    [SerializeField]
    private int upgradeLampEffectPrefabPoolCount = 1;

    [SerializeField]
    private int LumpSunsPoolCount = 1;

    [SerializeField]
    private int smallStarFlyToElementPoolCount = 1;

    [SerializeField]
    private int m_dustPointEffectPoolCount = 1;

    [SerializeField]
    private int _sandKillExplosionCount = 1;

    [SerializeField]
    private int _sandSpawnAnimationCount = 1;

    [SerializeField]
    private int _greenFillCount = 1;

    [SerializeField]
    private int _redFillCount = 1;

    [SerializeField]
    private int _blackFillCount = 1;

    [SerializeField]
    private int _yellowFillCount = 1;

    [SerializeField]
    private int _whiteFillCount = 1;

    [SerializeField]
    private int _blueFillCount = 1;

    [SerializeField]
    private int m_stoneEffectPoolCount = 1;

    [SerializeField]
    private int m_chipMovesEffectPoolCount = 1;

    [SerializeField]
    private int m_BearEffectPoolCount = 1;

    [SerializeField]
    private int m_sandFlaskDestroyEffectPoolCount = 1;

    [SerializeField]
    private int m_FenceExplosionPoolCount = 1;

    [SerializeField]
    private int _fillGiftEffectCount = 1;

    [SerializeField]
    private int _explosionGiftEffectCount = 1;

    [SerializeField]
    private int _secretBoxEffectCount = 1;

    [SerializeField]
    private int _openCrowdEffectCount = 1;

    [SerializeField]
    private int _killCrowdEffectCount = 1;

    /// <summary>
    /// Parent for the chain, fence, chip, lamp-upgrade and auto-match touch effects, whose
    /// positions are set as local coordinates under this object.
    /// </summary>
    [SerializeField]
    private GameObject m_root;

    [Header("Эффекты цепи")]
    [SerializeField]
    private GameObject m_chainHorizontalBreakEffect;

    [SerializeField]
    private GameObject m_chainVerticalBreakEffect;

    [SerializeField]
    private GameObject m_chainSkewLeftBreakEffect;

    [SerializeField]
    private GameObject m_chainSkewRightBreakEffect;

    [Header("Эффекты льда")]
    [Tooltip("2й уровень льда")]
    [SerializeField]
    private GameObject m_ice2;

    [Tooltip("разрушение льда")]
    [SerializeField]
    private GameObject m_iceKill;

    [Header("Эффекты шкатулки")]
    [Tooltip("2й уровень")]
    [SerializeField]
    private GameObject m_chest2;

    [Tooltip("1й уровень")]
    [SerializeField]
    private GameObject m_chest1;

    [Tooltip("0й уровень")]
    [SerializeField]
    private GameObject m_chestKill;

    [Header("Эффекты шкатулки")]
    [Tooltip("2й уровень")]
    [SerializeField]
    private GameObject m_carpet2;

    [Tooltip("1й уровень")]
    [SerializeField]
    private GameObject m_carpet1;

    [Tooltip("0й уровень")]
    [SerializeField]
    private GameObject m_carpetKill;

    [Header("Эффекты гранита")]
    [Tooltip("2й уровень гранита")]
    [SerializeField]
    private GameObject m_granite2;

    [Tooltip("разрушение гранита")]
    [SerializeField]
    private GameObject m_graniteKill;

    [Tooltip("1 уровень алмаза")]
    [Header("Эффекты алмаза")]
    [SerializeField]
    private GameObject _diamondExplosionFirstLevel;

    [Tooltip("2 уровень алмаза")]
    [SerializeField]
    private GameObject _diamondExplosionSecondLevel;

    [Tooltip("3 уровень алмаза")]
    [SerializeField]
    private GameObject _diamondExplosiodThirdLevel;

    [Header("Эффекты лампы")]
    [Tooltip("Cмена уровня лампы")]
    [SerializeField]
    private GameObject m_upgradeLampEffectPrefab;

    [Tooltip("Солнца")]
    [SerializeField]
    private GameObject m_LumpSuns;

    [Tooltip("Прилет на элемент")]
    [SerializeField]
    private GameObject m_smallStarFlyToElement;

    [Tooltip("Эффект вызрыва лампы во время ожидания выстрела")]
    [Space(10f)]
    [SerializeField]
    private GameObject m_automatchTouchEffect;

    [Tooltip("MagicEffect")]
    [SerializeField]
    private UIEffect m_dustPointEffect;

    [Header("Эффекты песка")]
    [Tooltip("уровень алмаза")]
    [SerializeField]
    private GameObject _sandKillExplosion;

    /// <summary>
    /// Lookup table from sand animation type to prefab, read by GetSandPrefabByType; if two entries
    /// share a type, the earlier one in the array wins.
    /// </summary>
    [Header("Эффекты песка")]
    [Tooltip("")]
    [SerializeField]
    private SandAnimation[] _sandAnimations;

    [Header("Эффекты колбы")]
    [Tooltip("Зеленый элемент")]
    [SerializeField]
    private GameObject _greenFill;

    [Tooltip("Зеленый элемент")]
    [SerializeField]
    private GameObject _redFill;

    [Tooltip("Зеленый элемент")]
    [SerializeField]
    private GameObject _blackFill;

    [Tooltip("Зеленый элемент")]
    [SerializeField]
    private GameObject _yellowFill;

    [Tooltip("Зеленый элемент")]
    [SerializeField]
    private GameObject _whiteFill;

    [Tooltip("Зеленый элемент")]
    [SerializeField]
    private GameObject _blueFill;

    [SerializeField]
    [Tooltip("StoneLevel3Effect")]
    private GameObject m_stoneLevel3Effect;

    [SerializeField]
    [Tooltip("StoneLevel2Effect")]
    private GameObject m_stoneLevel2Effect;

    [SerializeField]
    [Tooltip("StoneLevel3Effect")]
    private GameObject m_chipMovesEffect;

    [SerializeField]
    [Tooltip("Bear Effect")]
    private GameObject m_BearEffect;

    [SerializeField]
    [Tooltip("Turn Effect")]
    private UIEffect m_TurnPointEffect;

    /// <summary>
    /// Indexed with amount - 1 in CreateEffect(Transform, int), so entry 0 is the sprite for amount
    /// 1.
    /// </summary>
    [SerializeField]
    [Tooltip("Turn Number")]
    private Sprite[] m_TurnNumber;

    [SerializeField]
    [Tooltip("Stone flask destroy effect")]
    private GameObject m_sandFlaskDestroyEffect;

    [SerializeField]
    [Tooltip("Fence Horizontal Explosion effect")]
    private GameObject m_fenceHorizontalExposion;

    [SerializeField]
    [Tooltip("Fence Vertical Explosion effect")]
    private GameObject m_fenceVertialExposion;

    [SerializeField]
    [Tooltip("Fill Gift Effect")]
    private GameObject _fillGiftEffect;

    [SerializeField]
    [Tooltip("Gift Explosion")]
    private GameObject _explosionGiftEffect;

    [SerializeField]
    [Tooltip("Secret Box Explosion")]
    private GameObject _secrteBoxEffect;

    [SerializeField]
    [Tooltip("Open crowd effect")]
    private GameObject _openCrowdEffect;

    [SerializeField]
    [Tooltip("Gift Explosion")]
    private GameObject _killCrowdEffect;

    /// <summary>
    /// Runs the reference checks before any effect can be requested, so a missing required prefab
    /// shows up as an exception when the object wakes rather than at the first spawn.
    /// </summary>
    private void Awake()
    {
      this.ValidateController();
    }

    /// <summary>
    /// Places a chain-break effect halfway between the two elements the chain links. It chooses the
    /// prefab from the chain's direction and spawns it as a local position under m_root.
    /// </summary>
    public void CreateEffect(ChainView chainView)
    {
      ChainModel chainModel = chainView.ChainModel;
      // Both cell positions are converted by FromCellPosToXYpos, and their average becomes the
      // spawn point; for example (0,0) and (2,0) give (1,0).
      Vector2 position1 = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(chainModel.FirstElementRow, chainModel.FirstElementColumn);
      Vector2 position2 = GameControllerBase.GameObjectsFactory.FromCellPosToXYpos(chainModel.SecondElementRow, chainModel.SecondElementColumn);
      Vector2 effectPosition = (position1 + position2) / 2.0f;
      GameObject effectPrefab = (GameObject) null;
      // A direction that matches none of the four cases leaves effectPrefab null, and that null is
      // passed on to the pool unchanged.
      switch (chainView.GetDirection())
      {
        case ChainView.ChainDirectionType.Horizontal:
          effectPrefab = this.m_chainHorizontalBreakEffect;
          break;
        case ChainView.ChainDirectionType.HorizontalRightSkew:
          effectPrefab = this.m_chainSkewRightBreakEffect;
          break;
        case ChainView.ChainDirectionType.HorizontalLeftSkew:
          effectPrefab = this.m_chainSkewLeftBreakEffect;
          break;
        case ChainView.ChainDirectionType.Vertical:
          effectPrefab = this.m_chainVerticalBreakEffect;
          break;
      }
      this.CreateEffect(effectPrefab, this.m_root.transform, effectPosition, true);
    }

    /// <summary>
    /// Level1 and Level2 both use the m_ice2 prefab and Kill uses m_iceKill. Any other level leaves
    /// the prefab null. The effect is placed in world space under the effects top root, and its
    /// EffectView is returned.
    /// </summary>
    public EffectView CreateEffect(IceModel.IceLevels iceLevel, Vector3 placePosition)
    {
      GameObject effectPrefab = (GameObject) null;
      switch (iceLevel)
      {
        case IceModel.IceLevels.Level1:
        case IceModel.IceLevels.Level2:
          effectPrefab = this.m_ice2;
          break;
        case IceModel.IceLevels.Kill:
          effectPrefab = this.m_iceKill;
          break;
      }
      return this.CreateEffect(effectPrefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) placePosition, false);
    }

    /// <summary>
    /// The stone mapping is shifted by one: Level1 spawns m_stoneLevel2Effect and Level2 spawns
    /// m_stoneLevel3Effect. Any other level leaves the prefab null. No EffectView is returned.
    /// </summary>
    public void CreateEffect(GameElementMultilevelStone.StoneLevels Level, Vector3 placePosition)
    {
      GameObject effectPrefab = (GameObject) null;
      switch (Level)
      {
        case GameElementMultilevelStone.StoneLevels.Level1:
          effectPrefab = this.m_stoneLevel2Effect;
          break;
        case GameElementMultilevelStone.StoneLevels.Level2:
          effectPrefab = this.m_stoneLevel3Effect;
          break;
      }
      this.CreateEffect(effectPrefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) placePosition, false);
    }

    /// <summary>
    /// The prefab starts as the kill effect and is replaced only when the state is not Kill and the
    /// level is Level2 or Level1. For example, state Kill with Level2 still spawns m_carpetKill.
    /// Unlike most effects here, it is parented under the effects field root.
    /// </summary>
    public void CreateEffect(Vector2 position, CarpetModel.CarpetLevels carpetLevel, CarpetModel.CarpetStates carpetState)
    {
      GameObject effectPrefab = this.m_carpetKill;
      if (carpetState != CarpetModel.CarpetStates.Kill)
      {
        if (carpetLevel == CarpetModel.CarpetLevels.Level2)
          effectPrefab = this.m_carpet2;
        else if (carpetLevel == CarpetModel.CarpetLevels.Level1)
          effectPrefab = this.m_carpet1;
      }
      this.CreateEffect(effectPrefab, (Transform) GameControllerBase.EffectManager.m_effectsFieldRoot, position, false);
    }

    /// <summary>
    /// The prefab is chosen the same way as for the carpet: the kill prefab unless the state is not
    /// Kill and the level is Level2 or Level1. After spawning, the instance's BoxEffect component
    /// is given the box color. That step relies on the pooled object having both EffectView and
    /// BoxEffect components.
    /// </summary>
    public EffectView CreateEffect(Vector2 position, BoxModel.BoxStates state, BoxModel.BoxLevels boxlevel, GameElementBoxView.BoxComponentsColor _color)
    {
      GameObject effectPrefab = this.m_chestKill;
      if (state != BoxModel.BoxStates.Kill)
      {
        if (boxlevel == BoxModel.BoxLevels.Level2)
          effectPrefab = this.m_chest2;
        else if (boxlevel == BoxModel.BoxLevels.Level1)
          effectPrefab = this.m_chest1;
      }
      EffectView effect = this.CreateEffect(effectPrefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, position, false);
      effect.GetComponent <BoxEffect>().SetColors(_color);
      return effect;
    }

    /// <summary>
    /// Every level other than Level_Kill spawns m_granite2 at the view's world position. The method
    /// returns the chosen prefab, not the spawned instance.
    /// </summary>
    public GameObject CreateEffect(GameElementGraniteView graniteView, GraniteModel.GraniteLevels level)
    {
      GameObject effectPrefab = this.m_granite2;
      if (level == GraniteModel.GraniteLevels.Level_Kill)
        effectPrefab = this.m_graniteKill;
      this.CreateEffect(effectPrefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) graniteView.transform.position, false);
      return effectPrefab;
    }

    /// <summary>
    /// Diamond levels map one step down: Level2, Level3 and Level4 spawn the first-, second- and
    /// third-level explosion prefabs. None, Level1 and any unlisted value throw
    /// ArgumentOutOfRangeException before anything is spawned. The chosen prefab, not the instance,
    /// is returned.
    /// </summary>
    public GameObject CreateEffect(GameElementDiamondView diamondView, GameElementDiamond.DiamondLevels level)
    {
      GameObject effectPrefab;
      switch (level)
      {
        case GameElementDiamond.DiamondLevels.None:
          throw new ArgumentOutOfRangeException("level", (object) level, (string) null);
        case GameElementDiamond.DiamondLevels.Level1:
          throw new ArgumentOutOfRangeException("level", (object) level, (string) null);
        case GameElementDiamond.DiamondLevels.Level2:
          effectPrefab = this._diamondExplosionFirstLevel;
          break;
        case GameElementDiamond.DiamondLevels.Level3:
          effectPrefab = this._diamondExplosionSecondLevel;
          break;
        case GameElementDiamond.DiamondLevels.Level4:
          effectPrefab = this._diamondExplosiodThirdLevel;
          break;
        default:
          throw new ArgumentOutOfRangeException("level", (object) level, (string) null);
      }
      this.CreateEffect(effectPrefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) diamondView.transform.position, false);
      return effectPrefab;
    }

    /// <summary>
    /// Spawns the sand kill explosion at the sand element's world position and returns the prefab
    /// used.
    /// </summary>
    public GameObject CreateEffect(GameElementSandView sandView)
    {
      GameObject prefab = this._sandKillExplosion;
      this.CreateEffect(prefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) sandView.transform.position, false);
      return prefab;
    }

    /// <summary>
    /// Spawns the flask destroy effect at the sand bank's world position and returns the prefab
    /// used.
    /// </summary>
    public GameObject CreateEffect(GameElementSandBankView sandView)
    {
      GameObject prefab = this.m_sandFlaskDestroyEffect;
      this.CreateEffect(prefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) sandView.transform.position, false);
      return prefab;
    }

    /// <summary>
    /// Resolves the prefab through _sandAnimations and places it at the cell's world position under
    /// the sand effect root. A type with no entry yields a null prefab.
    /// </summary>
    public EffectView CreateEffect(CellView sandCell, SandAnimationController.AnimationType type)
    {
      GameObject prefabByType = this.GetSandPrefabByType(type);
      return this.CreateEffect(prefabByType, (Transform) GameControllerBase.EffectManager.m_sandEffect, (Vector2) sandCell.transform.position, false);
    }

    /// <summary>
    /// Filters the array to entries of the requested type and takes the first entry's prefab. The
    /// result is null when nothing matches, since null is the default for GameObject.
    /// </summary>
    private GameObject GetSandPrefabByType(SandAnimationController.AnimationType type)
    {
      return this._sandAnimations.Where<SandAnimation>((Func<SandAnimation, bool>) (sandAnimation => sandAnimation.Type == type)).Select<SandAnimation, GameObject>((Func<SandAnimation, GameObject>) (sandAnimation => sandAnimation.AnimationPrefab)).FirstOrDefault<GameObject>();
    }

    public void CreateEffectForSmallStar(Vector2 pos)
    {
      this.CreateEffect(this.m_smallStarFlyToElement, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, pos, false);
    }

    public EffectView CreateSecretBoxEffect(Vector2 pos)
    {
      return this.CreateEffect(this._secrteBoxEffect, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, pos, false);
    }

    /// <summary>
    /// Level1 spawns the open effect; every other level spawns the kill effect.
    /// </summary>
    public EffectView CreateCrowEffect(Vector2 position, GameElementCrowd.CrowdLevels grade)
    {
      GameObject prefab = grade == GameElementCrowd.CrowdLevels.Level1 ? this._openCrowdEffect : this._killCrowdEffect;
      return this.CreateEffect(prefab, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, position, false);
    }

    /// <summary>
    /// Spawns the bear effect at local zero under the given parent, so it sits on the parent's
    /// origin. The prefab is returned, not the instance.
    /// </summary>
    public GameObject CreateBearEffect(Transform parent)
    {
      this.CreateEffect(this.m_BearEffect, parent, Vector2.zero, true);
      return this.m_BearEffect;
    }

    /// <summary>
    /// Uses the lamp's local position, not its world position, as the effect's local position under
    /// m_root.
    /// </summary>
    public EffectView CreateAutoMatchTouchLampEffect(GameElementLampView lampView)
    {
      return this.CreateEffect(this.m_automatchTouchEffect, this.m_root.transform, (Vector2) lampView.transform.localPosition, true);
    }

    public void CreateEffect(GameElementLampView lampView)
    {
      this.CreateEffect(this.m_upgradeLampEffectPrefab, this.m_root.transform, (Vector2) lampView.transform.localPosition, true);
    }

    /// <summary>
    /// Builds a new sprite object rather than a pooled one. It is parented at local zero with fixed
    /// scale, layer and sorting values. amount selects m_TurnNumber[amount - 1], so amount 0 or
    /// anything above the array length throws IndexOutOfRangeException.
    /// </summary>
    public GameObject CreateEffect(Transform parent, int amount)
    {
      GameObject gameObject = new GameObject("TurnNumber");
      gameObject.transform.SetParent(parent);
      gameObject.transform.localPosition = Vector3.zero;
      gameObject.transform.localScale = new Vector3(58.5f, 58.5f, 58.5f);
      gameObject.layer = 15;
      SpriteRenderer spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
      spriteRenderer.sprite = this.m_TurnNumber[amount - 1];
      spriteRenderer.sortingLayerName = "OverCanvasParticles";
      spriteRenderer.sortingOrder = 7;
      return gameObject;
    }

    /// <summary>
    /// Vertical and horizontal orientations pick their own prefab, placed locally under m_root. Any
    /// other orientation throws.
    /// </summary>
    public void CreateFenceEffect(Vector3 pos, FenceModel.Orientation orientation)
    {
      switch (orientation)
      {
        case FenceModel.Orientation.Vertical:
          this.CreateEffect(this.m_fenceVertialExposion, this.m_root.transform, (Vector2) pos, true);
          break;
        case FenceModel.Orientation.Horizontal:
          this.CreateEffect(this.m_fenceHorizontalExposion, this.m_root.transform, (Vector2) pos, true);
          break;
        default:
          throw new ArgumentOutOfRangeException("orientation", (object) orientation, (string) null);
      }
    }

    /// <summary>
    /// Spawns the chip moves effect at a local position under m_root.
    /// </summary>
    public EffectView CreateEffect(Vector2 pos)
    {
      return this.CreateEffect(this.m_chipMovesEffect, this.m_root.transform, pos, true);
    }

    /// <summary>
    /// Takes a UIEffect instance from the pool and reparents it while keeping its local transform.
    /// Unlike the private helper, this method does not set a position or call SetActive.
    /// </summary>
    public UIEffect CreateDustEffect(Transform parent)
    {
      UIEffect free = MonoSingleton<PrefabPoolManager>.Instance.GetFree<UIEffect>(this.m_dustPointEffect);
      free.transform.SetParent(parent, false);
      return free;
    }

    /// <summary>
    /// Works the same way as CreateDustEffect, but for the turn point effect.
    /// </summary>
    public UIEffect CreateTurnEffect(Transform parent)
    {
      UIEffect free = MonoSingleton<PrefabPoolManager>.Instance.GetFree<UIEffect>(this.m_TurnPointEffect);
      free.transform.SetParent(parent, false);
      return free;
    }

    /// <summary>
    /// Only the chain, ice, granite, box, carpet, lamp-upgrade and small-star references are
    /// checked. Each group throws NullReferenceException if any of its prefabs is unassigned.
    /// Unity's overloaded == is used through the UnityEngine.Object casts, so destroyed references
    /// also count as null.
    /// </summary>
    private void ValidateController()
    {
      if ((UnityEngine.Object) this.m_chainHorizontalBreakEffect == (UnityEngine.Object) null || (UnityEngine.Object) this.m_chainSkewRightBreakEffect == (UnityEngine.Object) null || ((UnityEngine.Object) this.m_chainSkewLeftBreakEffect == (UnityEngine.Object) null || (UnityEngine.Object) this.m_chainVerticalBreakEffect == (UnityEngine.Object) null))
        throw new NullReferenceException("Один из визуальных эффектов уничтожения цепи отсутствует в контроллере эффектов.");
      if ((UnityEngine.Object) this.m_ice2 == (UnityEngine.Object) null || (UnityEngine.Object) this.m_iceKill == (UnityEngine.Object) null)
        throw new NullReferenceException("Один из визуальных эффектов уничтожения льда отсутствует в контроллере эффектов.");
      if ((UnityEngine.Object) this.m_granite2 == (UnityEngine.Object) null || (UnityEngine.Object) this.m_graniteKill == (UnityEngine.Object) null)
        throw new NullReferenceException("Один из визуальных эффектов уничтожения гранита отсутствует в контроллере эффектов.");
      if ((UnityEngine.Object) this.m_chest1 == (UnityEngine.Object) null || (UnityEngine.Object) this.m_chest2 == (UnityEngine.Object) null || (UnityEngine.Object) this.m_chestKill == (UnityEngine.Object) null)
        throw new NullReferenceException("Один из визуальных эффектов уничтожения шкатулки отсутствует в контроллере эффектов.");
      if ((UnityEngine.Object) this.m_carpet1 == (UnityEngine.Object) null || (UnityEngine.Object) this.m_carpet2 == (UnityEngine.Object) null || (UnityEngine.Object) this.m_carpetKill == (UnityEngine.Object) null)
        throw new NullReferenceException("Один из визуальных эффектов уничтожения подложки отсутствует в контроллере эффектов.");
      if ((UnityEngine.Object) this.m_upgradeLampEffectPrefab == (UnityEngine.Object) null || (UnityEngine.Object) this.m_smallStarFlyToElement == (UnityEngine.Object) null)
        throw new NullReferenceException("Визуальный эффект смены уровня лампы отсутствует в контроллере эффектов.");
    }

    /// <summary>
    /// Shared spawn path: the pooled instance's local scale is read before reparenting and written
    /// back after positioning, so the instance keeps that scale whatever the parent.
    /// isPositionLocal decides whether effectPosition is applied in the parent's space or in world
    /// space. The object is activated before its EffectView is fetched, and GetComponent returns
    /// null if the prefab has none.
    /// </summary>
    private EffectView CreateEffect(GameObject effectPrefab, Transform parent, Vector2 effectPosition, bool isPositionLocal)
    {
      GameObject free = MonoSingleton<PrefabPoolManager>.Instance.GetFree(effectPrefab);
      Vector3 localScale = free.transform.localScale;
      free.transform.SetParent(parent, false);
      if (isPositionLocal)
        free.transform.localPosition = (Vector3) effectPosition;
      else
        free.transform.position = (Vector3) effectPosition;
      free.transform.localScale = localScale;
      free.SetActive(true);
      return free.GetComponent <EffectView>();
    }

    /// <summary>
    /// Each crystal ball color spawns its matching fill prefab at the element's world position
    /// under the effects move root. None and unlisted colors throw ArgumentOutOfRangeException.
    /// </summary>
    public EffectView CreateEffect(GameElementCrystalBallView element, GameElementColor.Color type)
    {
      switch (type)
      {
        case GameElementColor.Color.None:
          throw new ArgumentOutOfRangeException("type", (object) type, (string) null);
        case GameElementColor.Color.Blue:
          return this.CreateEffect(this._blueFill, (Transform) GameControllerBase.EffectManager.m_effectsMoveRoot, (Vector2) element.transform.position, false);
        case GameElementColor.Color.Green:
          return this.CreateEffect(this._greenFill, (Transform) GameControllerBase.EffectManager.m_effectsMoveRoot, (Vector2) element.transform.position, false);
        case GameElementColor.Color.Red:
          return this.CreateEffect(this._redFill, (Transform) GameControllerBase.EffectManager.m_effectsMoveRoot, (Vector2) element.transform.position, false);
        case GameElementColor.Color.Yellow:
          return this.CreateEffect(this._yellowFill, (Transform) GameControllerBase.EffectManager.m_effectsMoveRoot, (Vector2) element.transform.position, false);
        case GameElementColor.Color.Black:
          return this.CreateEffect(this._blackFill, (Transform) GameControllerBase.EffectManager.m_effectsMoveRoot, (Vector2) element.transform.position, false);
        case GameElementColor.Color.White:
          return this.CreateEffect(this._whiteFill, (Transform) GameControllerBase.EffectManager.m_effectsMoveRoot, (Vector2) element.transform.position, false);
        default:
          throw new ArgumentOutOfRangeException("type", (object) type, (string) null);
      }
    }

    /// <summary>
    /// The fill effect is parented to the gift itself at local zero. Then only the Z part of its
    /// world rotation is replaced with rotation, in degrees; for example 90 turns it a quarter turn
    /// while X and Y stay as they were.
    /// </summary>
    public EffectView CreateEffect(GameElementGiftView element, int rotation)
    {
      EffectView effect = this.CreateEffect(this._fillGiftEffect, element.transform, Vector2.zero, true);
      Vector3 eulerAngles = effect.transform.rotation.eulerAngles;
      eulerAngles.z = (float) rotation;
      effect.transform.rotation = Quaternion.Euler(eulerAngles);
      return effect;
    }

    /// <summary>
    /// Spawns the gift explosion at the gift's world position under the effects top root, so it
    /// does not follow the gift afterwards.
    /// </summary>
    public EffectView CreateEffect(GameElementGiftView element)
    {
      return this.CreateEffect(this._explosionGiftEffect, (Transform) GameControllerBase.EffectManager.m_effectsTopRoot, (Vector2) element.transform.position, false);
    }

    /// <summary>
    /// Pre-creates pool instances only for element types whose names the field's ElementPool
    /// reports. The element pool must therefore be filled before this call. The dust effect is
    /// always cached. At the end the ElementPool is cleared, so its contents are consumed by this
    /// call.
    /// </summary>
    public void CacheEffects()
    {
      PrefabPoolManager instance = MonoSingleton<PrefabPoolManager>.Instance;
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Chain"))
      {
        instance.CreateStartPool(this.m_chainHorizontalBreakEffect, this.chainHorizontalPoolCount, 1000);
        instance.CreateStartPool(this.m_chainVerticalBreakEffect, this.chainVerticalPoolCount, 1000);
        instance.CreateStartPool(this.m_chainSkewLeftBreakEffect, this.chainSkewLeftPoolCount, 1000);
        instance.CreateStartPool(this.m_chainSkewRightBreakEffect, this.chainSkewRightPoolCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Ice"))
      {
        instance.CreateStartPool(this.m_ice2, this.ice2PoolCount, 1000);
        instance.CreateStartPool(this.m_iceKill, this.iceKillPoolCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Box"))
      {
        instance.CreateStartPool(this.m_chest1, this.chest1PoolCount, 1000);
        instance.CreateStartPool(this.m_chest2, this.chest2PoolCount, 1000);
        instance.CreateStartPool(this.m_chestKill, this.chestKillPoolCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Granite"))
      {
        instance.CreateStartPool(this.m_granite2, this.granite2PoolCount, 1000);
        instance.CreateStartPool(this.m_graniteKill, this.graniteKillPoolCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Carpet"))
      {
        instance.CreateStartPool(this.m_carpet1, this.carpet1PoolCount, 1000);
        instance.CreateStartPool(this.m_carpet2, this.carpet2PoolCount, 1000);
        instance.CreateStartPool(this.m_carpetKill, this.carpetKillPoolCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Lamp"))
      {
        instance.CreateStartPool(this.m_upgradeLampEffectPrefab, this.upgradeLampEffectPrefabPoolCount, 1000);
        instance.CreateStartPool(this.m_smallStarFlyToElement, this.smallStarFlyToElementPoolCount, 1000);
        instance.CreateStartPool(this.m_LumpSuns, this.LumpSunsPoolCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Diamond"))
      {
        instance.CreateStartPool(this._diamondExplosiodThirdLevel, this._diamondExplosiodThirdLevelCount, 1000);
        instance.CreateStartPool(this._diamondExplosionSecondLevel, this._diamondExplosionSecondLevelCount, 1000);
        instance.CreateStartPool(this._diamondExplosionFirstLevel, this._diamondExplosionFirstLevelCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Sand"))
      {
        instance.CreateStartPool(this._sandKillExplosion, this._sandKillExplosionCount, 1000);
        // Every sand animation prefab is pooled with the same count, whatever its type.
        foreach (SandAnimation sandAnimation in this._sandAnimations)
          instance.CreateStartPool(sandAnimation.AnimationPrefab, this._sandSpawnAnimationCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("CrystalBall"))
      {
        instance.CreateStartPool(this._blueFill, this._blueFillCount, 1000);
        instance.CreateStartPool(this._blackFill, this._blackFillCount, 1000);
        instance.CreateStartPool(this._greenFill, this._greenFillCount, 1000);
        instance.CreateStartPool(this._yellowFill, this._yellowFillCount, 1000);
        instance.CreateStartPool(this._redFill, this._redFillCount, 1000);
        instance.CreateStartPool(this._whiteFill, this._whiteFillCount, 1000);
        instance.CreateStartPool(this._blueFill, this._blueFillCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Gift"))
      {
        instance.CreateStartPool(this._fillGiftEffect, this._fillGiftEffectCount, 1000);
        instance.CreateStartPool(this._explosionGiftEffect, this._explosionGiftEffectCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("SecretBox"))
        instance.CreateStartPool(this._secrteBoxEffect, this._secretBoxEffectCount, 1000);
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Crowd"))
      {
        instance.CreateStartPool(this._killCrowdEffect, this._killCrowdEffectCount, 1000);
        instance.CreateStartPool(this._openCrowdEffect, this._openCrowdEffectCount, 1000);
      }
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("MultilevelStone"))
        this.CacheStoneEffect(instance);
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("ChipMoves"))
        this.CacheChipEffect(instance);
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Bear"))
        this.CacheBearEffect(instance);
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("SandBank"))
        this.CacheSandFlaskDestroyEffect(instance);
      if (GameControllerBase.GameFieldController.ElementPool.IsHasElement("Fence"))
      {
        instance.CreateStartPool(this.m_fenceHorizontalExposion, this.m_FenceExplosionPoolCount, 1000);
        instance.CreateStartPool(this.m_fenceVertialExposion, this.m_FenceExplosionPoolCount, 1000);
      }
      this.CacheDustEffect(instance);
      GameControllerBase.GameFieldController.ElementPool.Clear();
    }

    /// <summary>
    /// Called unconditionally from CacheEffects, unlike the other cache helpers.
    /// </summary>
    private void CacheDustEffect(PrefabPoolManager pool)
    {
      pool.CreateStartPool(this.m_dustPointEffect.gameObject, this.m_dustPointEffectPoolCount, 1000);
    }

    private void CacheStoneEffect(PrefabPoolManager pool)
    {
      pool.CreateStartPool(this.m_stoneLevel2Effect.gameObject, this.m_stoneEffectPoolCount, 1000);
      pool.CreateStartPool(this.m_stoneLevel3Effect.gameObject, this.m_stoneEffectPoolCount, 1000);
    }

    /// <summary>
    /// The turn point effect is pooled together with the chip effect and with the chip's count,
    /// since CreateTurnEffect draws from that pool.
    /// </summary>
    private void CacheChipEffect(PrefabPoolManager pool)
    {
      pool.CreateStartPool(this.m_chipMovesEffect.gameObject, this.m_chipMovesEffectPoolCount, 1000);
      pool.CreateStartPool(this.m_TurnPointEffect.gameObject, this.m_chipMovesEffectPoolCount, 1000);
    }

    private void CacheBearEffect(PrefabPoolManager pool)
    {
      pool.CreateStartPool(this.m_BearEffect.gameObject, this.m_BearEffectPoolCount, 1000);
    }

    private void CacheSandFlaskDestroyEffect(PrefabPoolManager pool)
    {
      pool.CreateStartPool(this.m_sandFlaskDestroyEffect.gameObject, this.m_sandFlaskDestroyEffectPoolCount, 1000);
    }

    /// <summary>
    /// One row of the sand lookup table: an animation type and the prefab spawned for it. Being
    /// serializable lets the array be edited in the inspector.
    /// </summary>
    [Serializable]
    public struct SandAnimation
    {
      public SandAnimationController.AnimationType Type;
      public GameObject AnimationPrefab;
    }
}
