/*
 * Lets the player pick up a map object, drag it across the grid cell by cell, and then drop or
 * place it, while showing direction arrows and cell highlights tinted green or red by whether the
 * spot is valid. Pick frees the object's cells and copies its committed cell into x/y. OnDrag
 * turns the touch movement into a clamped world point and a cell, and SetPosition rechecks
 * placeability and sets the target that UpdatePosition eases toward on each call. Drop or Place
 * then commits x/y to the map object, and Drop also runs first-placement work for newly created
 * objects. Dropping exactly onto a moveable object of the same size swaps the two.
 */
using System;
using Game;
using Map.Buildings;
using Map.Prizes;
using Quests;
using UnityEngine;

namespace Map.MapObjectBehaviours
{
    /// <summary>
    /// Drag state lives in the fields at the bottom: moving, placeable, touchId and the candidate
    /// cell x/y. The controller's movingObject points at the object whose session is active, and
    /// Pick and Drop both set it.
    /// </summary>
    public class Moveable : global::Map.MapObjectBehaviours.Base
    {
        /// <summary>
        /// Swap candidate found by UpdatePlaceability: a same-sized moveable object whose origin
        /// lines up with the target position. Drop sends it to this object's old cell, and Pick and
        /// Drop reset it to null.
        /// </summary>
        private MapObject _currentObjectPlace;

        /// <summary>
        /// Static, so it applies to every instance: when true, OnDrag clamps the computed cell per
        /// axis into [Min, Max] before using it.
        /// </summary>
        public static bool ForceBoundsLimit = false;
        public static Vector2 Max = Vector2.zero;
        public static Vector2 Min = Vector2.zero;

        public Moveable(Map map, MapObject mapObject) : base(map, mapObject)
        {
        }

        /// <summary>
        /// Factor that turns pixels into world units for OnDrag: 2 / screen height, so a 1000 px
        /// tall camera gives 0.002.
        /// </summary>
        public float pixelSizeAdjustment
        {
            get
            {
                int tHeight = Mathf.RoundToInt(UICamera.currentCamera.pixelHeight);
                return tHeight == -1 ? 1.0f : GetPixelSizeAdjustment(tHeight);
            }
        }

        /// <summary>
        /// The clamp to at least 2 keeps the division positive and finite, so heights of 0 or 1
        /// both give 1.0.
        /// </summary>
        public float GetPixelSizeAdjustment(int height)
        {
            height = Mathf.Max(2, height);
            return 2f / height;
        }

        public bool Moving()
        {
            return moving;
        }

        /// <summary>
        /// touchId holds int.MinValue as its "no finger tracked" value, so this is true only
        /// between a press on the moving object and its release.
        /// </summary>
        public bool FingerIsDown()
        {
            return moving && touchId != int.MinValue;
        }

        /// <summary>
        /// placeable is only checked during a move, so an object at rest always reports true.
        /// </summary>
        public bool Placeable()
        {
            return !moving || placeable;
        }

        /// <summary>
        /// Starts a move session and returns silently for objects that are not moveable and for
        /// broken objects below level 1. With isMoving false the object still becomes movingObject
        /// and shows its arrows, but moving stays false, so OnDrag does not move it.
        /// </summary>
        public void Pick(bool isMoving = true)
        {
            if (!mapObject.moveable) return;
            if (mapObject.broken && mapObject.currentLevel.level < 1) return; // разрушенный объект можно перемещать только на уровень выше - значит нельзя без покупки материалов

            // The flag is raised around UnSelect so that any SetArrowsEnabled(false, ...) call
            // made during the unselect returns early instead of tearing down arrows.
            if (map.MapObjectsController.selectedObject != null && isMoving) /* select object only if moving */
            {
                dontDisableArrow = true;
                map.MapObjectsController.selectedObject.select.UnSelect();
                dontDisableArrow = false;
            }

            moving = isMoving;
            placeable = true;
            map.MapObjectsController.movingObject = mapObject;
            // startPosition is the base that OnDrag adds the total touch delta to, and x/y start
            // at the committed cell so the candidate equals the current place.
            startPosition = transform.localPosition;
            x = mapObject.x;
            y = mapObject.y;
            _currentObjectPlace = null;
            // The footprint is released before any placeability check, because UpdatePlaceability
            // treats any occupied non-ground cell as blocking.
            mapObject.ClearCells();

            // A new object has not been dragged yet, so its placeability and touch-zone depth are
            // computed now; for existing objects placeable stays true from above.
            if (mapObject.newCreated)
            {
                UpdatePlaceability();
                UpdateTouchZone();
            }

            SetArrowsEnabled(true, false);

            // Each level object is raised by 0.2 on Y and pushed to z -1.01 so it draws in front;
            // Drop tweens it back to Y 0.
            if (isMoving)
                ForEachLevelObject(
                    (t) =>
                    {
                        Tween.Move(t, .2f, 0).ToY(0.2f).Start();
                        t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, -1.01f);
                    }
                );
        }

        private bool dontDisableArrow;

        /// <summary>
        /// Uses the same conditions as the guard at the start of Drop, so a true result means Drop
        /// will go ahead.
        /// </summary>
        public bool Dropable()
        {
            return mapObject.moveable && moving && (!mapObject.newCreated || placeable);
        }

        /// <summary>
        /// Returns false and changes nothing when not moving, or when a new object sits on an
        /// invalid spot. Otherwise it ends the session, commits the cell, plays the drop feedback
        /// and returns true.
        /// </summary>
        public bool Drop(bool fast = false)
        {
            if (!mapObject.moveable || !moving) return false;
            if (mapObject.newCreated && !placeable)
                return false;
            touchId = Int32.MinValue;

            moving = false;
            map.MapObjectsController.movingObject = null;

            // An existing object dropped on an invalid spot returns home: SetPosition resets x/y
            // to the committed cell, so the commit below keeps the old place.
            if (!placeable)
            {
                SetPosition(mapObject.x, mapObject.y);
            }

            // mapObject.x/y still hold the old cell here because the commit comes after, so the
            // displaced object moves into the spot this one left.
            if (_currentObjectPlace != null)
            {
                _currentObjectPlace.move.MoveToNewObjectPosition(mapObject.x, mapObject.y);
            }

            _currentObjectPlace = null;

            SetArrowsEnabled(false, fast);
            mapObject.SetPosition(x, y, true, false);

            ForEachLevelObject((t) =>
            {
                Tween.Move(t, .1f, 0).ToY(0).Start();
                t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y,
                    mapObject.isGroundObject ? 0 : 0);
            });

            var dropScaleUpPar = 0.05f;
            var dropScaleDownPar = 0.05f;

            // Squash on landing: after a 0.05 s delay the scale goes to 1.05 × 0.95 over 0.1 s,
            // then back to 1 × 1 over another 0.1 s.
            Tween.Scale(mapObject, .1f, .05f)
                .To(1f + dropScaleUpPar, 1f - dropScaleDownPar)
                .OnComplete(() => { Tween.Scale(mapObject, .1f, 0).To(1f, 1f).Start(); })
                .Start();

            SoundManager.PlaySFX("building_drop");

            // First placement of a new object; later drops take the else branch, which only
            // refreshes road connectivity.
            if (mapObject.newCreated)
            {
                // Roads refresh connectivity first; another road is then created next to this one
                // only if the cost of the road's first level can be bought again.
                if (mapObject.road)
                {
                    var road = mapObject.building as Road;

                    if (road != null)
                    {
                        this.map.MapObjectsController.UpdateBuildingsConnected(false, false);

                        var cost = GameMapObjectsConfig.Instance.GetCost(mapObject.identifier,
                            mapObject.GetFirstLevel().level);

                        if (cost.TryBuy())
                        {
                            road.CreateNewNeighborRoad();
                        }
                    }
                }

                // Upgradeable objects start building. Decorations instead get prestige and coin
                // prizes when those costs are above zero and the state is not alien, plus citizens
                // when outside a closed location.
                if (mapObject.upgradeable)
                {
                    mapObject.upgrade.Build();
                }
                else if (mapObject.isDecoration)
                {
                    //если объект новый то добавляем его в выдачу наград за сбор монет
                    if (mapObject.currentLevel.cost.prestige > 0 &&
                        !Game.State.current.isAlien)
                    {
                        var prestige = map.prizes.Create(mapObject, "prestige") as Prestige;

                        if (prestige != null)
                        {
                            prestige.SetCount(mapObject.currentLevel.cost.prestige.Val);
                        }

                        Prestige.Autocollect = true;
                        // Autocollect is enabled even when the created prize is not a Prestige, in
                        // which case prestige is null here and setup is skipped.
                        if (prestige != null)
                            prestige.SetupAutocollect(map.m_HUD.m_CoinsDelayBeforeAutocollect);
                    }

                    // Same pattern as prestige, using the bonusCoins cost and the shared coin
                    // autocollect delay from the HUD.
                    if (mapObject.currentLevel.cost.bonusCoins > 0 && !Game.State.current.isAlien)
                    {
                        global::Map.Prizes.Coins bonusCoins =
                            mapObject.map.prizes.Create(mapObject, "coins") as Coins;

                        if (bonusCoins != null)
                        {
                            bonusCoins.SetCount(mapObject.currentLevel.cost.bonusCoins.Val);
                        }

                        Coins.Autocollect = true;
                        if (bonusCoins != null)
                            bonusCoins.SetupAutocollect(map.m_HUD.m_CoinsDelayBeforeAutocollect);
                    }
                    
                    if (!mapObject.IsInClosedLocation(map.LocationsManager.CurrentLocationId))
                    {
                        mapObject.SetUpCitizens(false);
                    }
                }

                // Clearing newCreated also changes later behaviour: OnPress release can then drop
                // the object, and Drop no longer needs a valid spot.
                mapObject.newCreated = false;
                map.MapObjectsController.UpdateBuildingsCount(false);

                // Movability that was granted only for building is taken back once the object has
                // been placed the first time.
                if (mapObject.isTemporaryMoveableForBuilding)
                {
                    mapObject.moveable = false;
                    mapObject.isTemporaryMoveableForBuilding = false;
                }

                // Every decoration updates character desires, but roads are left out of the
                // decoration count sent to achievements.
                if (mapObject.isDecoration)
                {
                    Singleton<GameQuestsSingleton>.Instance.CharacterDesiresManager.UpdateActiveDesires(mapObject);

                    if (!mapObject.road)
                    {
                        Singleton<GameQuestsSingleton>.Instance.AchievementManager.AddDecorCount(1);
                    }
                }
            }
            else
            {
                if (mapObject.road)
                {
                    var road = mapObject.building as Road;

                    if (road != null)
                    {
                        this.map.MapObjectsController.UpdateBuildingsConnected(false, false);
                    }
                }
            }

            if (mapObject.building != null)
            {
                mapObject.building.OnDrop();
            }

            if (mapObject.m_CoordinatesIndicator != null)
            {
                mapObject.m_CoordinatesIndicator.OnDrop();
            }

            return true;
        }

        /// <summary>
        /// Runs on the displaced object during a swap. Its cell is set at once, it is lifted like
        /// in Pick, then it tweens to the new cell over 0.5 s, and on completion it commits its
        /// position and lowers its level objects.
        /// </summary>
        private void MoveToNewObjectPosition(int mapObjectX, int mapObjectY)
        {
            Vector2 pos = map.Cell2WorldPosition(mapObjectX, mapObjectY);
            mapObject.x = mapObjectX;
            mapObject.y = mapObjectY;

            mapObject.move.ForEachLevelObject((t) =>
                {
                    Tween.Move(t, .2f, 0).ToY(0.2f).Start();
                    t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, -1.01f);
                }
            );

            Tween.Move(mapObject, .5f, 0).To(pos)
                .OnComplete(() =>
                {
                    mapObject.SetPosition(mapObject.x, mapObject.y, true, false);

                    mapObject.move.ForEachLevelObject((t) =>
                    {
                        Tween.Move(t, .1f, 0).ToY(0).Start();
                        t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y,
                            mapObject.isGroundObject ? 0 : 0);
                    });
                })
                .Start();
        }

        /// <summary>
        /// Sets the candidate cell and a new target for UpdatePosition. Arrow colour and touch
        /// depth are refreshed only when placeability flips, which avoids restarting the colour
        /// tween on every cell step.
        /// </summary>
        private void SetPosition(int x, int y)
        {
            this.x = x;
            this.y = y;
            targetPosition = map.Cell2WorldPosition(x, y);
            targetPositionChanged = true;

            if (UpdatePlaceability()) /* было изменение позиции */
            {
                UpdateArrowsColor(1f);
                UpdateTouchZone();
            }

            ShowArrowsCenter();
        }

        /// <summary>
        /// Eases the object toward targetPosition by 12 × deltaTime of the remaining gap on each
        /// call: at 60 fps (dt ≈ 0.0167) that is about 20% per frame. updatePosition keeps the
        /// easing running after the change flag is cleared. Once the squared distance is at or
        /// below 0.001 (about 0.032 units) it snaps exactly onto the target.
        /// </summary>
        public void UpdatePosition()
        {
            if (targetPositionChanged || updatePosition)
            {
                targetPositionChanged = false;

                Vector2 currentPosition = this.transform.localPosition;
                currentPosition += (targetPosition - currentPosition) * Time.deltaTime * 12f;
                updatePosition = (currentPosition - targetPosition).sqrMagnitude > 0.001f;

                if (!updatePosition)
                    currentPosition = targetPosition;

                transform.localPosition = new Vector3(currentPosition.x, currentPosition.y,
                    transform.localPosition.z);
            }
        }

        /// <summary>
        /// Only an object with identifier "indicator" is never placeable; every other object goes
        /// on to the grid checks.
        /// </summary>
        private bool IsSpecialNoPlaceablity()
        {
            if (mapObject.identifier == "indicator")
            {
                return true;
            }
            else if (mapObject.newCreated)
            {
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Recomputes placeable for the candidate cell x/y and returns whether it changed. The
        /// whole footprint must fit inside the grid: with m_StartingColumn 0, 20 columns and an
        /// object 3 wide, x may range from 0 to 17, and the same holds for rows. Then every covered
        /// cell is checked.
        /// </summary>
        private bool UpdatePlaceability()
        {
            var old = placeable;

            if (IsSpecialNoPlaceablity())
            {
                placeable = false;
                return old != placeable;
            }

            placeable =
                (x >= map.MapCellsController.m_StartingColumn) &&
                (x <= map.MapCellsController.m_StartingColumn + map.MapCellsController.m_Columns - mapObject.columns) &&
                (y >= map.MapCellsController.m_StartingRow) &&
                (!(y > map.MapCellsController.m_StartingRow + map.MapCellsController.m_Rows - mapObject.rows));

            // Cells whose m_LocationId is above this current location id count as locked and block
            // placement.
            byte LocationId = Singleton<GameQuestsSingleton>.Instance.GameLocationsManager.CurrentLocationId;
            MapObjectBizarre bizarre = mapObject as MapObjectBizarre;

            // Both loop conditions test placeable, so the first blocking cell ends the scan: the
            // inner break leaves the row and the outer condition stops the rest.
            for (int iy = 0; iy < mapObject.rows && placeable; iy++)
            {
                for (int ix = 0; ix < mapObject.columns && placeable; ix++)
                {
                    // The candidate is reset for each cell. When the object lines up exactly with
                    // a same-sized one, every cell holds that object, so the last cell checked
                    // still records it.
                    _currentObjectPlace = null;
                    var isClick = false;

                    if (map.MapCellsController.IsCellExisting(ix + x, iy + y) == false)
                    {
                        placeable = false;
                        break;
                    }

                    MapCellsController.MapCellInfo cell = map.MapCellsController.GetCell(ix + x, iy + y);

                    // A cell's occupant can be swapped with only when it has the same columns and
                    // rows, is moveable, this object allows replacing, and its origin cell maps to
                    // exactly the current targetPosition.
                    if (cell.m_MapObject != null &&
                        cell.m_MapObject.columns == mapObject.columns &&
                        cell.m_MapObject.rows == mapObject.rows &&
                        cell.m_MapObject.moveable && mapObject.CanReplace)
                    {
                        var point = map.Cell2WorldPosition(cell.m_MapObject.x, cell.m_MapObject.y);
                        isClick = point == targetPosition;
                    }

                    if (isClick)
                    {
                        _currentObjectPlace = cell.m_MapObject;
                    }

                    // A cell blocks when it holds a non-ground object that is not the swap
                    // candidate, or when it is locked. For irregular shapes only cells marked in
                    // m_OccupiedCells count, stored row by row: with 3 columns, iy 1 and ix 2 give
                    // index 5.
                    if ((cell.m_MapObject != null && !cell.m_MapObject.isGroundObject) && !isClick
                        || cell.m_LocationId > LocationId)
                    {
                        if (bizarre == null ||
                            (bizarre != null && bizarre.m_OccupiedCells[iy * bizarre.columns + ix]))
                        {
                            placeable = false;
                            break;
                        }
                    }
                }
            }

            return old != placeable;
        }

        /// <summary>
        /// Pan/zoom always gets the press first. Releasing over a valid spot drops an existing
        /// object, while a new object must be dropped through Drop directly.
        /// </summary>
        public void OnPress(bool down)
        {
            if (mapObject.DisableEvents)
            {
                return;
            }

            map.mapPanZoom.OnPress(down);

            if (!down && moving && placeable && !mapObject.newCreated)
            {
                Drop(false);
            }

            // The first press on the moving object starts touch tracking and resets startPosition,
            // so the cumulative touch delta is measured from where the object is now.
            if (down && moving && touchId == Int32.MinValue && map.MapObjectsController.movingObject == mapObject)
            {
                startPosition = transform.localPosition;
                touchId = UICamera.currentTouchID;
            }
            else
            {
                if (!down)
                    touchId = Int32.MinValue;
                if (!mapObject.moveable || map.MapObjectsController.movingObject != null)
                    return;
            }
        }

        /// <summary>
        /// Dragging a selected object that is not yet moving picks it up; any other drag while not
        /// moving pans the map instead.
        /// </summary>
        public void OnDrag(Vector2 delta)
        {
            if (mapObject.DisableEvents)
            {
                return;
            }

            if (!moving && mapObject.select.Selected())
            {
                touchId = UICamera.currentTouchID;
                Pick();
            }

            if (!moving)
            {
                map.mapPanZoom.OnDrag();
                return;
            }

            // totalDelta is the total movement since the press, so the position is rebuilt from
            // startPosition rather than stepped. With orthographic size 5, a 1000 px tall camera
            // and a 100 px drag, the offset is 5 × 100 × 0.002 = 1 world unit.
            Vector2 newPos = startPosition + map.mapPanZoom.GetOrthographicSize() * UICamera.currentTouch.totalDelta *
                             pixelSizeAdjustment;
            Rect allowedArea = map.mapPanZoom.panObjectsBounds;

            if (newPos.x > allowedArea.xMax)
                newPos.x = allowedArea.xMax;
            if (newPos.x < allowedArea.xMin)
                newPos.x = allowedArea.xMin;
            if (newPos.y > allowedArea.yMax)
                newPos.y = allowedArea.yMax;
            if (newPos.y < allowedArea.yMin)
                newPos.y = allowedArea.yMin;

            // The point is first clamped to panObjectsBounds. The cell is later cast to int, which
            // truncates toward zero.
            Vector2 cell = map.World2CellPosition(newPos.x, newPos.y);

            if (ForceBoundsLimit)
            {
                cell.x = Mathf.Max(Mathf.Min(cell.x, Max.x), Min.x);
                cell.y = Mathf.Max(Mathf.Min(cell.y, Max.y), Min.y);
            }

            SetPosition((int) cell.x, (int) cell.y);

            if (mapObject.building != null)
            {
                mapObject.building.OnDrag((int) cell.x, (int) cell.y);
            }

            if (mapObject.m_CoordinatesIndicator != null)
            {
                mapObject.m_CoordinatesIndicator.OnDrag((int) cell.x, (int) cell.y);
            }
        }

        public void OnScroll(float delta)
        {
            if (mapObject.DisableEvents)
            {
                return;
            }

            map.mapPanZoom.OnScroll(delta);
        }

        /// <summary>
        /// Commits the candidate cell like Drop, but without sound, squash, swap or first-placement
        /// work. It also does nothing when the arrows were never built.
        /// </summary>
        public void Place()
        {
            if (!mapObject.moveable) return;
            if (mapObject.newCreated && !placeable) return;
            if (mapObject.broken && mapObject.currentLevel.level < 1) return; // разрушенный объект можно перемещать только на уровень выше - значит нельзя без покупки материалов

            if (arrows == null) return;

            touchId = Int32.MinValue;

            moving = false;
            map.MapObjectsController.movingObject = null;

            if (!placeable)
            {
                SetPosition(mapObject.x, mapObject.y);
            }

            mapObject.SetPosition(x, y, false, false);

            DisableArrows();
        }

        /// <summary>
        /// Removes the arrows at once and puts level objects back at Y 0 and z 0.
        /// </summary>
        private void DisableArrows()
        {
            SetArrowsEnabled(false, true);
            ForEachLevelObject( (t) =>
                {
                    Tween.Move(t, .1f, 0).ToY(0).Start();
                    t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, 0);
                }
            );
        }

        /// <summary>
        /// Fades in the cell highlights (indices 4 and up) over 0.25 s once the candidate differs
        /// from the committed cell. It starts from alpha 0.01, so a repeat call during the fade
        /// sees a non-zero alpha on arrows[4] and does not restart it.
        /// </summary>
        private void ShowArrowsCenter()
        {
            if (x != mapObject.x || y != mapObject.y)
            {
                if (arrows != null)
                {
                    if (arrows[4].color.a == 0f)
                    {
                        Tween.Value(.25f, 0)
                            .From(0.01f)
                            .OnUpdate((f) =>
                            {
                                if (arrows != null)
                                    for (int i = 4, il = arrows.Length; i < il; i++)
                                    {
                                        Color color = arrows[i].color;
                                        color.a = f;
                                        arrows[i].color = color;
                                    }
                            })
                            .Target(mapObject)
                            .Start();
                    }
                }
            }
        }

        /// <summary>
        /// Stops any earlier tween tagged "arrows-color" so only one runs. Each update lerps from
        /// arrows[0]'s current colour toward green or red by f, and every sprite keeps its own
        /// alpha.
        /// </summary>
        private void UpdateArrowsColor(float time = 1f)
        {
            if (arrows != null)
            {
                Color targetColor = placeable ? Color.green : Color.red;

                Tween.Stop(mapObject, "arrows-color");

                Tween.Value(time, 0)
                    .From(0)
                    .To(1f)
                    .OnUpdate((f) =>
                    {
                        if (arrows != null)
                        {
                            Color tColor = Color.Lerp(arrows[0].color, targetColor, f);

                            foreach (var arrow in arrows)
                            {
                                tColor.a = arrow.color.a;
                                arrow.color = tColor;
                            }
                        }
                    })
                    .Target(mapObject)
                    .Tags("arrows-color")
                    .Start();
            }
        }

        /// <summary>
        /// Only the z of the touch container changes: 5 when placeable, -2 when not; x and y are
        /// kept.
        /// </summary>
        private void UpdateTouchZone()
        {
            if (m_TouchesContainer != null)
            {
                Vector3 position = m_TouchesContainer.transform.localPosition;

                if (this.placeable)
                {
                    m_TouchesContainer.transform.localPosition = new Vector3(position.x, position.y, 5);
                }
                else
                {
                    m_TouchesContainer.transform.localPosition = new Vector3(position.x, position.y, -2);
                }
            }
        }

        private GameObject m_ArrowsContainer;
        private GameObject m_CellsContainer;
        private GameObject m_TouchesContainer;

        /// <summary>
        /// Indices 0–3 are the left, right, up and down arrows in that order; after them comes one
        /// cell sprite per footprint cell, row by row. A 2 × 3 object gives 10 entries.
        /// </summary>
        private tk2dSprite[] arrows;

        /// <summary>
        /// Turning on builds arrows, colliders and cells only when arrows is null. Turning off
        /// destroys the sprites at once when fast, otherwise from a tween callback. In both cases
        /// the touch children are removed right away.
        /// </summary>
        private void SetArrowsEnabled(bool on, bool fast)
        {
            if (!mapObject.moveable) return;

            if (dontDisableArrow && !on)
                return;

            if (on && arrows == null)
            {
                arrows = new tk2dSprite[mapObject.columns * mapObject.rows + 4];
                // Each entry holds a sprite name, a start cell and an end cell, and here start
                // equals end. The left and right arrows sit at y - 0.5 + rows / 2, so with y 10
                // and 3 rows that is 11.0, and they sit one cell outside the footprint.
                object[][] names = new object[][]
                {
                    new object[]
                    {
                        "arrow_left", x - 1f, y - 0.5f + mapObject.rows / 2f, x - 1f,
                        y - 0.5f + mapObject.rows / 2f
                    },
                    new object[]
                    {
                        "arrow_right", (float) (x + mapObject.columns), y - 0.5f + mapObject.rows / 2f,
                        (float) (x + mapObject.columns), y - 0.5f + mapObject.rows / 2f
                    },
                    new object[]
                    {
                        "arrow_up", x - 0.5f + mapObject.columns / 2f, (float) (y + mapObject.rows),
                        x - 0.5f + mapObject.columns / 2f, (float) (y + mapObject.rows)
                    },
                    new object[]
                    {
                        "arrow_down", x - 0.5f + mapObject.columns / 2f, y - 1f,
                        x - 0.5f + mapObject.columns / 2f,
                        y - 1f
                    }
                };
                int index = 0;

                if (m_TouchesContainer == null)
                {
                    m_TouchesContainer = new GameObject("Touches");
                    m_TouchesContainer.transform.SetParent(transform);
                }

                m_TouchesContainer.transform.localPosition = Vector3.zero;

                // The touch zone is widened by 1 + (rows - 1) × 0.5 in x, so an object with 3 rows
                // gets a scale of 2.
                MapObjectTouch touchZone = UnityEngine.Object.Instantiate(map.touchZonePrefab);
                touchZone.transform.SetParent(m_TouchesContainer.transform);
                touchZone.transform.localPosition = new Vector3(0, -0.3f, 0);
                touchZone.transform.localScale = new Vector3(1f + (mapObject.rows - 1) * 0.5f, 1f, 1f);

                if (m_ArrowsContainer == null)
                {
                    m_ArrowsContainer = new GameObject("Arrows");
                    m_ArrowsContainer.transform.SetParent(transform);
                    m_ArrowsContainer.transform.localPosition = Vector3.zero;
                }

                foreach (object[] os in names)
                {
                    tk2dSprite sprite = UnityEngine.Object.Instantiate(map.mapObjectArrow, m_ArrowsContainer.transform);
                    sprite.SetSprite((string) os[0]);

                    arrows[index++] = sprite;
                    var newSprite = sprite;
                    newSprite.gameObject.name = "arrow";
                    // The containers sit at zero local offset, so subtracting the object's own
                    // local position turns the world cell position into an offset from the object.
                    newSprite.transform.localPosition =
                        map.Cell2WorldPosition((float) os[1], (float) os[2]) - (Vector2) transform.localPosition;

                    BoxCollider2D collider2D =
                        UnityEngine.Object.Instantiate(map.mapObjectArrowTouch);
                    // (rows - 1) / 3 is integer division in the width but float in the height: for
                    // 4 rows the size is (2, 1.2), and for 3 rows it is (1, 1.2).
                    collider2D.size = new Vector2(1 + (mapObject.rows - 1) / 3, 0.6f + 0.6f * (mapObject.rows - 1) / 3);
                    collider2D.offset = Vector2.zero;
                    collider2D.transform.position = newSprite.transform.position;
                    collider2D.transform.SetParent(m_TouchesContainer.transform);
                    tk2dTools.SetAlpha(newSprite, 0f);
                    Tween.Move(newSprite, 0.25f, 0)
                        .To(map.Cell2WorldPosition((float) os[3], (float) os[4]) - (Vector2) transform.localPosition)
                        .Start();
                }

                if (m_CellsContainer == null)
                {
                    m_CellsContainer = new GameObject("Cells");
                    m_CellsContainer.transform.SetParent(transform);
                    m_CellsContainer.transform.localPosition = Vector3.zero;
                }

                MapObjectBizarre bizarre = mapObject as MapObjectBizarre;

                for (int i = 0; i < mapObject.rows; i++)
                {
                    for (int j = 0; j < mapObject.columns; j++)
                    {
                        // Cell sprites follow the four arrows in the same array. For irregular
                        // shapes, cells the shape does not occupy are deactivated.
                        var cellTouch =
                            arrows[index++] = UnityEngine.Object.Instantiate(map.mapObjectCell, m_CellsContainer.transform);

                        var sprite = cellTouch;
                        sprite.gameObject.name = "cell";
                        sprite.transform.localPosition =
                            map.Cell2WorldPosition(x + j, y + i) - (Vector2) transform.localPosition;
                        sprite.gameObject.SetActive(bizarre == null ||
                                                    bizarre.m_OccupiedCells[i * mapObject.columns + j]);
                        tk2dTools.SetAlpha(sprite, 0f);
                    }
                }

                // Final depths: touches behind at z 5, arrows and cells in front at z -1. The
                // colour is then applied with zero duration.
                m_TouchesContainer.transform.localPosition = new Vector3(0, 0, 5);
                m_ArrowsContainer.transform.localPosition = new Vector3(0, 0, -1);
                m_CellsContainer.transform.localPosition = new Vector3(0, 0, -1);
                UpdateArrowsColor(0);

                // Only the four arrows fade in here, over 0.1 s; the cells stay transparent until
                // ShowArrowsCenter.
                Tween.Value(0.1f, 0f)
                    .OnUpdate((f) =>
                    {
                        if (arrows != null && arrows.Length >= 4)
                        {
                            for (int i = 0; i < 4; i++)
                            {
                                tk2dTools.SetAlpha(arrows[i], f);
                            }
                        }
                    })
                    .Start();
            }
            else if (!on && arrows != null)
            {
                // Before removal, every sprite moves to the "Buildings" sorting layer at order 1,
                // and tweens on the four arrows are stopped.
                for (int i = 0, il = arrows.Length; i < il; i++)
                {
                    arrows[i].SortingOrder = 1;
                    var goSortingLayerName = arrows[i].GetComponent<Renderer>().sortingLayerName;
                    goSortingLayerName = "Buildings";
                    arrows[i].GetComponent<Renderer>().sortingLayerName = goSortingLayerName;
                    if (i < 4)
                        Tween.Stop(arrows[i]);
                }

                if (fast)
                {
                    if (arrows != null)
                    {
                        foreach (tk2dSprite arrow in arrows)
                        {
                            if (arrow != null && arrow.gameObject != null)
                            {
                                UnityEngine.Object.Destroy(arrow.gameObject);
                            }
                        }
                    }

                    arrows = null;
                }
                else
                {
                    // A zero-length tween from 1 to 0 whose update only ever lowers alpha. OnFinal
                    // then destroys every sprite and clears arrows, which lets the next Pick build
                    // a fresh set.
                    Tween.Value(0f, 0f).From(1f).To(0f)
                        .OnUpdate((f) =>
                        {
                            if (arrows != null)
                                foreach (tk2dSprite arrow in arrows)
                                {
                                    if (tk2dTools.GetAlpha(arrow) > f)
                                        tk2dTools.SetAlpha(arrow, f);
                                }
                        })
                        .OnFinal(() =>
                        {
                            if (arrows != null)
                            {
                                foreach (tk2dSprite arrow in arrows)
                                {
                                    if (arrow != null && arrow.gameObject != null)
                                    {
                                        UnityEngine.Object.Destroy(arrow.gameObject);
                                    }
                                }
                            }

                            arrows = null;
                        })
                        .Start();
                }
                
                // The touch zone and arrow colliders are destroyed at once; the container itself
                // is kept and reused by the next build.
                if (m_TouchesContainer != null)
                {
                    foreach (var child in m_TouchesContainer.transform.GetChilds())
                        UnityEngine.Object.Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// x/y are the candidate cell during a move and differ from mapObject.x/y until Drop or
        /// Place commits them.
        /// </summary>
        private int x;
        private int y;
        private Vector2 startPosition;
        /// <summary>
        /// World position UpdatePosition eases toward; UpdatePlaceability also compares it with a
        /// neighbour's origin to find a swap.
        /// </summary>
        private Vector2 targetPosition;
        private bool moving;
        private bool targetPositionChanged;
        /// <summary>
        /// Starts true so a freshly picked existing object counts as placeable until SetPosition
        /// checks a new cell.
        /// </summary>
        private bool placeable = true;
        private int touchId = Int32.MinValue;
        private bool updatePosition;
    }
}
