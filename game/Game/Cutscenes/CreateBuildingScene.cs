/*
 * Plays the map-side sequences that bring a reward building into the world: adding one by id with
 * a camera zoom, fading out cleared or upgraded objects before the new or upgraded object fades
 * in, paying out premium coins and prestige, the decoration-scroll variant with its popup and HUD
 * reveals, and swapping one building or a batch of decorations for another prefab. Apart from the
 * add-by-id path, the sequences run as coroutines on the Map singleton. The build paths run
 * HideBuilding to completion before CreateBuild, so old objects are gone before the replacement
 * fades in. The star effect animator and the decoration popup are static, created on first use and
 * reused by later runs. The decoration, magic and batch-decoration sequences hold a TouchLocker
 * lock until their last steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Map;
using uGui;
using UnityEngine;
using UnityEngine.UI;
namespace Game.Cutscenes
{
	public class CreateBuildingScene : AbstractRewardScene
	{
		public const string id = "build_id";
		/// <summary>
		/// Per-item stagger in FadeOldAndPlaceNewDecoration: item i waits i * 0.01 s, so with five
		/// items the extra waits are 0.04, 0.03, 0.02, 0.01 and 0 s as i counts down.
		/// </summary>
		public const float _animateFactor = 0.01f;
		/// <summary>
		/// Star effect animator, loaded and parented to the uGui canvas on first use and shared by
		/// the magic and decoration sequences; only the magic sequence deactivates it again.
		/// </summary>
		private static Animator _effect;
		/// <summary>
		/// Decoration popup, instantiated once and then reparented under whichever object the
		/// decoration sequence built.
		/// </summary>
		private static PopupBuildDecoration _decorBuildPopup;
		private static bool m_WasPreviousBuildingEffectInterrupted = false;
		/// <summary>
		/// Adds the object whose prototype has this id and centres the camera near it; the
		/// prize-complete action is invoked only inside the callback check, so a null callback also
		/// skips it.
		/// </summary>
		public static void Run(string id, Action callback, Action Prizecomplete)
		{
			Map.Map instance = Singleton<Map.Map>.Instance;
			MapObject mapObject = instance.MapObjectsController.FindObject(id);
			if (mapObject)
			{
				mapObject = instance.AddObject(mapObject, false);
			}
			// Null here covers both an unknown id and AddObject returning nothing.
			if (mapObject)
			{
				// Focuses two cells past the object's root cell on each axis, e.g. an object at
				// (10, 5) zooms onto cell (12, 7) at zoom 4.
				Vector3 cellPosition = instance.Cell2WorldPosition(mapObject.x + 2, mapObject.y + 2);
				instance.mapPanZoom.ZoomTo(4f, (Vector2)cellPosition, 1f, 0f);
				if (callback != null)
				{
					Tween.Delay(1f, callback).Target(instance).Start();
					if (Prizecomplete != null)
					{
						Prizecomplete();
					}
				}
			}
		}
		/// <summary>
		/// Descriptions with m_dropScroll take the decoration path, which ignores all three
		/// callbacks; the rest go through the effect-and-build magic sequence.
		/// </summary>
		public static void Run(Quests.BuildingDescription buildingDescription, List<Vector2> cleanPositions, bool doFillCleanedCells, Action middleCallback, Action finalCallback, Action Prizecomplete)
		{
			if (!buildingDescription.m_dropScroll)
			{
				Singleton<Map.Map>.Instance.StartCoroutine(SqueezeRewardWindowAndDoMagic(buildingDescription, cleanPositions, doFillCleanedCells, middleCallback, finalCallback, Prizecomplete));
			}
			else
			{
				Singleton<Map.Map>.Instance.StartCoroutine(BuildDecoration(buildingDescription, cleanPositions, doFillCleanedCells));
			}
		}
		private static IEnumerator BuildDecoration(Quests.BuildingDescription buildingDescr, List<Vector2> cleanPositions, bool doFillCleanedCells)
		{
			TouchLocker.Lock(-1f);
			Map.Map map = Singleton<Map.Map>.Instance;
			if (_effect == null)
			{
				Animator buildupgradeEffectPrefab = UnityEngine.Resources.Load<Animator>("build_upgrade_effect");
				_effect = UnityEngine.Object.Instantiate((UnityEngine.Object)buildupgradeEffectPrefab, map.m_uGuiCanvas.transform) as Animator;
			}
			_effect.gameObject.SetActive(true);
			_effect.SetTrigger("HightStar");
			yield return map.StartCoroutine(HideBuilding(buildingDescr, cleanPositions, doFillCleanedCells));
			// CreateBuild returns null when it upgrades in place, so the upgraded object is looked
			// up again; both flags are false because this sequence pays prestige and shows its own
			// popup instead of PlaceReward.
			MapObject mo = CreateBuild(buildingDescr, false, false) ?? (buildingDescr.IsUpgrade ? map.MapObjectsController.FindExistingObject(buildingDescr.Id) : null);
			// Waits for the puzzle animation aimed at the HUD; the completion delegate is empty
			// because the next steps simply follow the yield.
			yield return Quests.GameQuestsSingleton.Instance.QuestsManager.QuestObjectsController.PuzzleAnimation((Vector2)map.m_HUD.transform.position, delegate
			{
			}
			);
			// Paired with HideCoinsIndicator near the end; both do nothing while the full HUD is
			// shown.
			yield return ShowCoinsIndicator();
			// Prestige comes from the level named in the description, not from the object's
			// current level; zero or less skips the prize.
			SafeInt rewardBuildingPrestige = mo.GetLevel(buildingDescr.Level).cost.prestige;
			if (rewardBuildingPrestige > 0)
			{
				Map.Prizes.Prestige prestige = map.prizes.Create(mo, "prestige") as Map.Prizes.Prestige;
				if (prestige != null)
				{
					prestige.SetCount(rewardBuildingPrestige);
					// Autocollect is set on the Prestige type rather than on this prize, and this
					// sequence does not reset it.
					Map.Prizes.Prestige.Autocollect = true;
					prestige.SetupAutocollect(map.m_HUD.m_CoinsDelayBeforeAutocollect);
					yield return new WaitForSeconds(0.6f);
				}
			}
			if (_decorBuildPopup == null)
			{
				PopupBuildDecoration decorBuildPopupPrefab = UnityEngine.Resources.Load<PopupBuildDecoration>("Decoration_grab");
				_decorBuildPopup = (UnityEngine.Object.Instantiate((UnityEngine.Object)decorBuildPopupPrefab) as PopupBuildDecoration);
			}
			// The popup is parented to the new object with unit scale and sits at local offset (2,
			// 1), so it follows that object on the map.
			Transform targetParent = _decorBuildPopup.transform;
			targetParent.SetParent(mo.transform);
			targetParent.localScale = Vector3.one;
			_decorBuildPopup.transform.localPosition = new Vector3(2f, 1f, 0f);
			// Shows one less than the description's Count, e.g. a Count of 3 displays 2.
			_decorBuildPopup.SetCount = buildingDescr.Count - 1;
			// The previous run's icon is cleared first because the popup instance is reused.
			_decorBuildPopup.ClearOldIcon();
			MapObjectIcon icon = MapObjectIcon.CreateDecorationIcon(buildingDescr.Id, _decorBuildPopup.IconTransform);
			MapObjectIcon.SetBoundsAndScaleRatio(icon, new Vector2(1.3f, 1.3f));
			_decorBuildPopup.Show();
			yield return new WaitForSeconds(2f);
			_decorBuildPopup.Hide();
			Button decorButton = map.m_HUD.m_BuildingsStoreButton.AttachedButton;
			RectTransform decorButtonRt = decorButton.image.rectTransform;
			// Reveals the buildings store button with a left-side arrow; the delegate disables the
			// Button component during the reveal.
			yield return map.StartCoroutine(Tutorials.Base.RevealNewHudElement(decorButtonRt, TutorialArrow.Side.Left, delegate
			{
				decorButton.enabled = false;
			}));
			// The scroll prize spawns where the popup was and is collected at once; the one-second
			// wait comes before the store button is hidden.
			Vector3 rewardPosition = _decorBuildPopup.transform.position;
			Map.Prizes.Base scroll = map.prizes.Create(rewardPosition, "scrollreward");
			scroll.Collect();
			yield return new WaitForSeconds(1f);
			yield return map.StartCoroutine(Tutorials.Base.HideHudElement(decorButtonRt, TutorialArrow.Side.Left, delegate
			{
				decorButton.enabled = false;
			}));
			yield return HideCoinsIndicator();
			TouchLocker.Unlock();
			// Quest rewarding and the HUD count update happen only after every earlier step has
			// finished and touches are unlocked.
			Quests.GameQuestsSingleton.Instance.QuestsManager.OnPuzzleQuestRewarded();
			map.m_HUD.UpdateUndoneQuestsCount();
		}
		/// <summary>
		/// Turns the effect on, locks touches, hides old objects and builds the new one with
		/// prestige and reward placement, then runs the middle callback and prize-complete action,
		/// waits three seconds, unlocks, runs the final callback and turns the effect off.
		/// </summary>
		private static IEnumerator SqueezeRewardWindowAndDoMagic(Quests.BuildingDescription buildingDescr, List<Vector2> cleanPositions, bool doFillCleanedCells, Action middleCallback, Action finalCallback, Action Prizecomplete)
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			if (_effect == null)
			{
				Animator buildupgradeEffectPrefab = UnityEngine.Resources.Load<Animator>("build_upgrade_effect");
				_effect = UnityEngine.Object.Instantiate((UnityEngine.Object)buildupgradeEffectPrefab, map.m_uGuiCanvas.transform) as Animator;
			}
			_effect.gameObject.SetActive(true);
			_effect.SetTrigger("HightStar");
			TouchLocker.Lock();
			// PlaceReward, started inside CreateBuild, runs as its own coroutine and is not
			// awaited here; only the fixed three-second wait stands between building and
			// unlocking.
			yield return map.StartCoroutine(DoBuidingMagic(buildingDescr, cleanPositions, doFillCleanedCells));
			if (middleCallback != null)
			{
				middleCallback();
			}
			if (Prizecomplete != null)
			{
				Prizecomplete();
			}
			yield return new WaitForSeconds(3f);
			TouchLocker.Unlock();
			if (finalCallback != null)
			{
				finalCallback();
			}
			_effect.gameObject.SetActive(false);
		}

		/// <summary>
		/// Fades out and removes what the new building replaces; every path waits 0.6 s, the same
		/// value FadeBuilding passes to its tween, so later steps start together.
		/// </summary>
		private static IEnumerator HideBuilding(Quests.BuildingDescription buildingDescr, List<Vector2> cleanPositions, bool doFillCleanedCells)
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			MapObject mo = null;
			// Looked up before anything is destroyed, so the upgrade path can still fade the
			// existing object.
			MapObject prevMo = (!buildingDescr.IsUpgrade) ? null : map.MapObjectsController.FindExistingObject(buildingDescr.Id);
			if (cleanPositions != null)
			{
				using (List<Vector2>.Enumerator enumerator = cleanPositions.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Vector2 position = enumerator.Current;
						MapObject mapObject = map.MapCellsController.GetCell((int)position.x, (int)position.y).m_MapObject;
						if (mapObject != null)
						{
							// All listed objects fade in parallel; the wait below lets the fades
							// play before destruction.
							FadeBuilding(mapObject, 1f, 0f);
						}
					}
				}
				yield return new WaitForSeconds(0.6f);
				// The filler prototype is looked up once and reused for every cleared footprint.
				MapObject unavailableCellObject = map.MapObjectsController.FindObject("unavailableCell");
				using (List<Vector2>.Enumerator enumerator = cleanPositions.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Vector2 position = enumerator.Current;
						MapObject mapObject = map.MapCellsController.GetCell((int)position.x, (int)position.y).m_MapObject;
						if (mapObject != null)
						{
							// Footprint is read before DestroyObject so the cells can still be
							// filled afterwards.
							int x = mapObject.x;
							int y = mapObject.y;
							int columns = mapObject.columns;
							int rows = mapObject.rows;
							mapObject.destroy.DestroyObject(true);
							if (doFillCleanedCells)
							{
								MakeCellsUnavailable(x, y, columns, rows, unavailableCellObject);
							}
						}
					}
					// With clean positions the upgrade fade below is skipped, even when the
					// description is an upgrade.
					yield break;
				}
			}
			if (buildingDescr.IsUpgrade)
			{
				if (prevMo != null)
				{
					FadeBuilding(prevMo, 1f, 0f);
				}
				yield return new WaitForSeconds(0.6f);
			}
			else
			{
				yield return new WaitForSeconds(0.6f);
			}
		}
		private static IEnumerator DoBuidingMagic(Quests.BuildingDescription buildingDescr, List<Vector2> cleanPositions, bool doFillCleanedCells)
		{
			// The nested enumerator is yielded directly, so hiding finishes before CreateBuild
			// runs.
			yield return HideBuilding(buildingDescr, cleanPositions, doFillCleanedCells);
			CreateBuild(buildingDescr, true, true);
		}
		/// <summary>
		/// Upgrades an existing object in place when the description is an upgrade and the object
		/// exists, otherwise builds a new one from the prototype at the description's position and
		/// level; only the new-build path returns the object, the upgrade path returns null.
		/// </summary>
		private static MapObject CreateBuild(Quests.BuildingDescription buildingDescr, bool isNeedCreatePrestige = true, bool isNeedPlaceReward = true)
		{
			Map.Map instance = Singleton<Map.Map>.Instance;
			MapObject mapObject = null;
			MapObject existingObject = (!buildingDescr.IsUpgrade) ? null : instance.MapObjectsController.FindExistingObject(buildingDescr.Id);
			// An upgrade whose existing object cannot be found falls through to the new-build path
			// below.
			if (existingObject != null)
			{
				existingObject.upgrade.Upgrade(true);
				// Fades in from zero because HideBuilding faded the old level out.
				FadeBuilding(existingObject, 0f, 1f);
				if (isNeedPlaceReward)
				{
					existingObject.map.StartCoroutine(PlaceReward(existingObject, buildingDescr));
				}
			}
			else if (!string.IsNullOrEmpty(buildingDescr.Id))
			{
				mapObject = instance.MapObjectsController.FindObject(buildingDescr.Id);
				if (mapObject != null)
				{
					// Tells BuildReward whether the target level lists any init names.
					bool hasInitNames = mapObject.GetLevel(buildingDescr.Level).initNames.Count > 0;
					mapObject = instance.BuildReward(mapObject, buildingDescr.Position, buildingDescr.Level, hasInitNames, isNeedCreatePrestige);
					FadeBuilding(mapObject, 0f, 1f);
					if (isNeedPlaceReward)
					{
						mapObject.map.StartCoroutine(PlaceReward(mapObject, buildingDescr));
					}
				}
			}
			// Building counts are refreshed even when neither path built anything, e.g. for an
			// empty Id.
			instance.MapObjectsController.UpdateBuildingsCount(false);
			return mapObject;
		}
		/// <summary>
		/// Pays premium coins for the building, logs an analytics event and shows the coins HUD for
		/// as long as the autocollect needs; a null object does nothing.
		/// </summary>
		private static IEnumerator PlaceReward(MapObject mo, Quests.BuildingDescription buildingDescr)
		{
			if (!(mo == null))
			{
				Map.Prizes.Coins coins = null;
				if (buildingDescr.PremiumCoinsCount > 0)
				{
					coins = (mo.map.prizes.Create(mo, "coins") as Map.Prizes.Coins);
					if (coins != null)
					{
						Quests.PuzzleQuest currentQuest = Quests.GameQuestsSingleton.Instance.QuestsManager.CurrentQuest;
						string DTRMSeq;
						if (currentQuest != null)
						{
							DTRMSeq = currentQuest.ID;
						}
						else
						{
							DTRMSeq = "endgame";
						}
						// The first entry is keyed by the object's identifier and holds its
						// current level, beside both currency balances, the coin count and the
						// quest tag.
						Hashtable eventData = new Hashtable
				{
					{
						mo.identifier,
						mo.currentLevel.level
					},
					{
						"gameCoin",
						State.current.GameCurrency.Val
					},
					{
						"premiumCoin",
						State.current.PremiumCurrency.Val
					},
					{
						"PremiumCoinsCount",
						buildingDescr.PremiumCoinsCount
					},
					{
						"Quest",
						DTRMSeq
					}
				};
						Analytics.SendCityAnalytic(Analytics.CityEventCategory.UpdateBuilding, eventData);
						coins.SetCount(buildingDescr.PremiumCoinsCount);
					}
				}
				// The coins HUD is shown when the current level carries prestige or when coins
				// were created.
				bool showCoinsHud = mo.currentLevel.cost.prestige > 0;
				if (showCoinsHud || coins != null)
				{
					// Registers the show and hide enumerators under the Coins key so the combined
					// HUD calls below reveal and hide the top panel.
					Tutorials.Base.AddCombineHud("Coins", ShowCoinsIndicator(), HideCoinsIndicator());
					yield return Tutorials.Base.ShowCombineHUD("Coins");
					if (coins != null)
					{
						Map.Prizes.Coins.Autocollect = true;
						coins.SetupAutocollect(mo.map.m_HUD.m_CoinsDelayBeforeAutocollect);
						// Waits the autocollect delay plus the coins' collection time, e.g. 1 s
						// plus 0.5 s gives 1.5 s, and then the indicator animation time before
						// hiding.
						yield return new WaitForSeconds(mo.map.m_HUD.m_CoinsDelayBeforeAutocollect + coins.m_CollectionTime);
					}
					else
					{
						yield return new WaitForSeconds(mo.map.m_HUD.m_CoinsDelayBeforeAutocollect);
					}
					yield return new WaitForSeconds(mo.map.m_HUD.m_CoinsIndicatorAnimationTime);
					Map.Prizes.Coins.Autocollect = false;
					yield return Tutorials.Base.HideCombineHUD("Coins");
				}
			}
		}
		/// <summary>
		/// Reveals the top panel only when the HUD is hidden, deactivating the life, dust and
		/// quest-stars areas so they stay out of the revealed panel.
		/// </summary>
		private static IEnumerator ShowCoinsIndicator()
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			if (!map.m_HUD.IsHudShown)
			{
				yield return map.StartCoroutine(Tutorials.Base.RevealNewHudElement((RectTransform)map.m_HUD.m_TopPanelController.transform, TutorialArrow.Side.TopRoot, delegate
				{
					map.m_HUD.m_LifeAreaButton.gameObject.SetActive(false);
					map.m_HUD.m_DustAreaButton.gameObject.SetActive(false);
					map.m_HUD.m_QuestStarsButton.transform.parent.gameObject.SetActive(false);
				}));
			}
		}
		/// <summary>
		/// Undoes ShowCoinsIndicator under the same IsHudShown check, reactivating the three areas
		/// it deactivated.
		/// </summary>
		private static IEnumerator HideCoinsIndicator()
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			if (!map.m_HUD.IsHudShown)
			{
				yield return map.StartCoroutine(Tutorials.Base.HideHudElement((RectTransform)map.m_HUD.m_TopPanelController.transform, TutorialArrow.Side.TopRoot, null, delegate
				{
					map.m_HUD.m_LifeAreaButton.gameObject.SetActive(true);
					map.m_HUD.m_DustAreaButton.gameObject.SetActive(true);
					map.m_HUD.m_QuestStarsButton.transform.parent.gameObject.SetActive(true);
				}));
			}
		}
		/// <summary>
		/// Places the filler object on every cell of a footprint, columns along x and rows along y;
		/// e.g. start (4, 7) with 2 columns and 3 rows fills x 4 to 5 and y 7 to 9, six cells.
		/// </summary>
		private static void MakeCellsUnavailable(int startCellX, int startCellY, int buildingLength, int buildingHeight, MapObject unavailableCell)
		{
			Map.Map instance = Singleton<Map.Map>.Instance;
			for (int i = 0; i < buildingHeight; i++)
			{
				for (int j = 0; j < buildingLength; j++)
				{
					instance.MapObjectsController.AddObject(unavailableCell, startCellX + j, startCellY + i, false, true);
				}
			}
		}
		/// <summary>
		/// Tweens the alpha of the object's sprites from start to end on a real-time tween; callers
		/// wait 0.6 s, the value passed to Tween.Value, after starting it.
		/// </summary>
		private static void FadeBuilding(MapObject mo, float startAlpha, float endAlpha)
		{
			Tween.Value(0.6f, 0f).From(startAlpha).To(endAlpha).OnUpdate(delegate(float v)
			{
				foreach (tk2dBaseSprite sprite in mo.currentLevel.sprites)
				{
					// RGB is forced to white, so only alpha varies and any other tint is replaced.
					sprite.color = new Color(1f, 1f, 1f, v);
				}
				MapObjectSharedLevels[] sharedLevels = mo.sharedLevels;
				for (int i = 0; i < sharedLevels.Length; i++)
				{
					MapObjectSharedLevels sharedLevel = sharedLevels[i];
					// Shared-level groups whose list includes the current level fade too; every
					// other group is deactivated on each update.
					bool isCurrentLevelShared = Array.Exists(sharedLevel.levels, (int l) => l == mo.currentLevel.level);
					if (isCurrentLevelShared)
					{
						tk2dBaseSprite[] sprites = sharedLevel.sprites;
						for (int j = 0; j < sprites.Length; j++)
						{
							tk2dBaseSprite sharedSprite = sprites[j];
							sharedSprite.color = new Color(1f, 1f, 1f, v);
						}
					}
					sharedLevel.gameObject.SetActive(isCurrentLevelShared);
				}
			}).RealTime.Start();
		}
		public static void Run(MapObject buildingPrefab, MapObject buildingToReplace, Action middleCallback, Action finalCallback)
		{
			Singleton<Map.Map>.Instance.StartCoroutine(FadeOldAndPlaceNewBuilding(buildingPrefab, buildingToReplace, middleCallback, finalCallback));
		}
		/// <summary>
		/// Replaces each object in the second list with the prefab at the same index in the first
		/// list, so the first list must be at least as long.
		/// </summary>
		public static void Restore(List<MapObject> buildingPrefabs, List<MapObject> buildingToReplaces)
		{
			Singleton<Map.Map>.Instance.StartCoroutine(FadeOldAndPlaceNewDecoration(buildingPrefabs, buildingToReplaces));
		}
		private static IEnumerator FadeOldAndPlaceNewBuilding(MapObject buildingPrefab, MapObject buildingToReplace, Action middleCallback, Action finalCallback)
		{
			// The old object stays unselectable for the whole swap; the new one stays unselectable
			// until after the callbacks and then gets its own value back.
			buildingToReplace.selectable = false;
			Map.Map map = Singleton<Map.Map>.Instance;
			Vector2 rootBuildingCell = new Vector2((float)buildingToReplace.x, (float)buildingToReplace.y);
			// Targets the cell one step diagonally from the root, e.g. root (6, 3) gives (7, 4),
			// with the prefab's cell count as size, e.g. 2 by 2 gives 4.
			Vector2 targetCell = rootBuildingCell + Vector2.one;
			Vector3 targetCellWorldPosition = map.Cell2WorldPosition(targetCell.x, targetCell.y);
			int size = buildingPrefab.rows * buildingPrefab.columns;
			yield return map.StartCoroutine(SqueezeRewardWindow(targetCellWorldPosition, (float)size));
			// The new prefab counts as a skin when its identifier is one of the old building's
			// possible skins.
			bool isSkin = buildingToReplace.hasSkins && new List<string>(buildingToReplace.possibleSkins).Contains(buildingPrefab.identifier);
			if (buildingToReplace != null)
			{
				FadeBuilding(buildingToReplace, 1f, 0f);
				yield return new WaitForSeconds(0.6f);

				// A skin replaces the building, so its prestige is kept
				if (isSkin)
				{
					buildingToReplace.destroy.DontReducePrestige = true;
				}

				buildingToReplace.destroy.DestroyObject(true);
			}
			bool isSelectable = false;
			if (buildingToReplace != null)
			{
				// Built at the old root cell at level 1; the last argument is the create-prestige
				// flag, so a skin neither removes nor adds prestige.
				buildingPrefab = map.BuildReward(buildingPrefab, new Vector2((float)buildingToReplace.x, (float)buildingToReplace.y), 1, false, !isSkin);
				FadeBuilding(buildingPrefab, 0f, 1f);
				isSelectable = buildingPrefab.selectable;
				buildingPrefab.selectable = false;
			}
			map.MapObjectsController.UpdateBuildingsCount();
			// Decorations update character desires, and those that are not roads add one to the
			// decoration achievement count.
			if (buildingPrefab.isDecoration)
			{
				Quests.GameQuestsSingleton.Instance.CharacterDesiresManager.UpdateActiveDesires(buildingPrefab);
                if (!buildingPrefab.road)
                {
                    Quests.GameQuestsSingleton.Instance.AchievementManager.AddDecorCount(1);
                }
			}
			if (middleCallback != null)
			{
				middleCallback();
			}
			yield return new WaitForSeconds(0.3f);
			if (finalCallback != null)
			{
				finalCallback();
			}
			// Pan-zoom touches are released only after the final callback.
			map.mapPanZoom.ReleaseTouches();
			buildingPrefab.selectable = isSelectable;
		}
		/// <summary>
		/// Processes the paired lists from the last index down; each item gets its own effect, a
		/// 0.1 s delay, fade-out and destruction, a build at the same cell and a fade-in.
		/// </summary>
		private static IEnumerator FadeOldAndPlaceNewDecoration(List<MapObject> buildingPrefab, List<MapObject> buildingToReplace)
		{
			Map.Map map = Singleton<Map.Map>.Instance;
			GameObject _prefab = UnityEngine.Resources.Load<GameObject>("decoration_upgrade_effect_2x2_mass");
			TouchLocker.Lock(-1f);
			for (int i = buildingToReplace.Count - 1; i >= 0; i--)
			{
				bool isSkin = buildingToReplace[i].hasSkins && new List<string>(buildingToReplace[i].possibleSkins).Contains(buildingPrefab[i].identifier);
				// This local _effect is a new mass-effect instance per item, separate from the
				// static animator, spawned at the old object's local position.
				GameObject _effect = UnityEngine.Object.Instantiate(_prefab, buildingToReplace[i].transform.localPosition, Quaternion.identity) as GameObject;
				_effect.SetActive(true);
				yield return new WaitForSeconds(0.1f);
				if (buildingToReplace != null)
				{
					// Unlike the single-building swap, destruction follows at once, without
					// waiting for the fade.
					FadeBuilding(buildingToReplace[i], 1f, 0f);

					// A skin replaces the decoration, so its prestige is kept
					if (isSkin)
					{
						buildingToReplace[i].destroy.DontReducePrestige = true;
					}

					buildingToReplace[i].destroy.DestroyObject(true);

				}
				if (buildingToReplace[i] != null)
				{
					buildingPrefab[i] = map.BuildReward(buildingPrefab[i], new Vector2((float)buildingToReplace[i].x, (float)buildingToReplace[i].y), 1, false, !isSkin);
					FadeBuilding(buildingPrefab[i], 0f, 1f);


				}
				// The stagger shrinks as i counts down, so the items handled first wait longest.
				yield return new WaitForSeconds(i * _animateFactor);
				map.MapObjectsController.UpdateBuildingsCount();
				if (buildingPrefab[i].isDecoration)
				{
					Quests.GameQuestsSingleton.Instance.CharacterDesiresManager.UpdateActiveDesires(buildingPrefab[i]);
                    if (!buildingPrefab[i].road)
                    {
                        Quests.GameQuestsSingleton.Instance.AchievementManager.AddDecorCount(1);
                    }
				}
			}
			// A last 0.1 s wait before releasing touches, which stay locked for the whole batch.
			yield return new WaitForSeconds(0.1f);
			TouchLocker.Unlock();
			yield break;
		}
	}
}
