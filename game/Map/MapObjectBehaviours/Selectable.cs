/*
 * Handles taps on a map object and keeps a single selection on the map. OnClick ignores the tap
 * when events are disabled, when the object is unselectable or newly created, when a newly created
 * object is being moved, or when certain tutorials are running. Otherwise it bounces the object,
 * drops any other object being moved and then selects this one. Select and UnSelect keep
 * MapObjectsController.selectedObject pointing at no more than one object, and a new selection
 * first asks the current one to unselect. While an object is selected its info HUD is shown, its
 * quest and puzzle touch popups are hidden and its sprites pulse darker through SetBlinking.
 */
using System;
using System.Linq;
using Core;
using Map;
using Map.Minions;
using Map.Prizes;
using Quests;
using static Tween;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Map.MapObjectBehaviours
{
    public class Selectable : Base
    {
        public Selectable(Map map, MapObject mapObject)
            : base(map, mapObject)
        {

        }

        /// <summary>
        /// True only when the controller's selected object is this behaviour's map object. OnClick
        /// uses it to stop a second tap from reselecting.
        /// </summary>
        public bool Selected()
        {
            return this.map.MapObjectsController.selectedObject == this.mapObject;
        }

        public void OnClick()
        {
            // The phrase manager is told about the tap before any filter runs, so disabled,
            // unselectable and tutorial-blocked objects still reach it.
            Singleton<CharacterPhrasesManager>.Instance.OnMapObjectClick(this.mapObject);

            if (this.mapObject.DisableEvents)
            {
                return;
            }

            // && binds tighter than ||, so the last test reads as "some object is being moved and
            // that object is newly created".
            if (!this.mapObject.selectable || this.mapObject.newCreated || this.map.MapObjectsController.movingObject != null && this.map.MapObjectsController.movingObject.newCreated)
            {
                return;
            }

            // MapIntro and MapFlashback block every tap. Restoration blocks every object except
            // the tutorial's DriedTree. The cast expects currentTutorial to be a Restoration
            // whenever that tutorial is active.
            if (Tutorial.IsTutorialActive(Tutorial.Type.MapIntro)
                || Tutorial.IsTutorialActive(Tutorial.Type.MapFlashback)
                || Tutorial.IsTutorialActive(Tutorial.Type.Restoration)
                    && ((Tutorials.Restoration)Tutorial.currentTutorial).DriedTree != this.mapObject)
            {
                return;
            }

            // An object that is being dragged does not bounce.
            if (!this.mapObject.move.Moving())
            {
                this.Bounce();
            }

            // If another object is being moved, it is dropped. If this object is the one being
            // moved and it is still moving, the tap ends here without selecting. If it is the
            // moving object but has stopped, the tap goes on to select it.
            if (this.map.MapObjectsController.movingObject != null)
            {
                bool wasMovingObject = false;
                if (this.map.MapObjectsController.movingObject == this.mapObject && this.mapObject.move.Moving())
                {
                    wasMovingObject = true;
                }

                if (this.map.MapObjectsController.movingObject != this.mapObject)
                {
                    this.map.MapObjectsController.movingObject.move.Drop(false);
                }

                if (wasMovingObject)
                {
                    return;
                }
            }

            // A tap on the object that is already selected only bounces it.
            if (this.Selected())
            {
                return;
            }

            // An object without a building always selects. A building can veto selection by
            // returning false from OnSelect.
            if (this.mapObject.building == null || this.mapObject.building.OnSelect())
            {
                this.Select();
                this.SetBlinking(true);
            }
        }

        /// <summary>
        /// Returns false, changing nothing, when this object is unselectable or when the currently
        /// selected object refuses to unselect. Otherwise this object becomes the selection and the
        /// method returns true.
        /// </summary>
        public bool Select()
        {
            if (!this.mapObject.selectable || this.map.MapObjectsController.selectedObject != null &&
                !this.map.MapObjectsController.selectedObject.select.UnSelect())
            {
                return false;
            }

            // The controller field is assigned before the map is notified.
            this.map.MapObjectsController.selectedObject = this.mapObject;
            this.map.OnMapObjectSelect();

            // Only an object that is not already moving is picked up.
            if (!this.mapObject.move.Moving())
            {
                this.mapObject.move.Pick(false);
            }

            // Newly created objects and the "goddess" object get no info HUD.
            if (!this.mapObject.newCreated && this.mapObject.identifier != "goddess")
            {
                this.mapObject.CreateHUD("Info");
            }

            // The quest and puzzle touch popups stay hidden while the object is selected. UnSelect
            // shows them again only when the quest state calls for it.
            if (this.mapObject.GetComponent<MapObjectQuest>() != null)
            {
                this.mapObject.GetComponent<MapObjectQuest>().PopupQuestTouchInstance.Hide();
            }

            if (this.mapObject.GetComponent<MapObjectPuzzle>() != null)
            {
                this.mapObject.GetComponent<MapObjectPuzzle>().PopupPuzzleTouchInstance.Hide();
            }

            return true;
        }

        /// <summary>
        /// Only the selected, selectable object can unselect. In any other case it returns false
        /// and nothing changes.
        /// </summary>
        public bool UnSelect()
        {
            if (!this.mapObject.selectable || this.map.MapObjectsController.selectedObject != this.mapObject)
            {
                return false;
            }

            this.map.MapObjectsController.selectedObject = null;

            // A moveable object that is not newly created is dropped. It is placed only when it
            // has stopped moving and no finger is down, so an object still under a drag is not
            // placed.
            if (this.mapObject.moveable && !this.mapObject.newCreated)
            {
                this.mapObject.move.Drop();

                if (!this.mapObject.move.Moving() && !this.mapObject.move.FingerIsDown())
                {
                    this.mapObject.move.Place();
                }
            }

            this.map.OnMapObjectUnselect();
            this.SetBlinking(false);
            this.mapObject.RemoveHUD("Info");

            if (this.mapObject.building != null)
            {
                this.mapObject.building.OnUnselect();
            }

            var mapObjectQuest = this.mapObject.GetComponent<MapObjectQuest>() as IQuestObject;
            var currentQuestObject = Singleton<GameQuestsSingleton>.Instance.QuestsManager.GetCurrentQuestObject();
            var currentQuest = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentQuest;

            // The quest popup comes back only when all of these hold: this object's quest
            // component is the current quest object, a current quest exists and is not Finished,
            // and the game is not in the alien state.
            var answer = mapObjectQuest != null && mapObjectQuest == currentQuestObject
                                               && currentQuest != null
                                               && currentQuest.State != QuestState.Finished
                                               && !Game.State.current.isAlien;
            if (answer)
            {
                mapObjectQuest.PopupQuestTouchInstance.Show();
            }

            var mapObjectPuzzle = this.mapObject.GetComponent<MapObjectPuzzle>();
            var questState = Singleton<GameQuestsSingleton>.Instance.QuestsManager.CurrentState;
            // The puzzle popup comes back whenever the quests manager's current state is
            // NeedDigging, whatever quest is active.
            if (mapObjectPuzzle != null && questState == PuzzleState.NeedDigging)
            {
                mapObjectPuzzle.PopupPuzzleTouchInstance.Show();
            }

            return true;
        }

        private void SetBlinking(bool on)
        {
            // Any running "blink" tween is stopped first so the on and off tweens never overlap.
            Tween.Stop(this.mapObject, "blink");
            tk2dBaseSprite sprite = null;
            // The first level sprite is the reference, with the upgrade prefab's first sprite as a
            // fallback. If neither exists, no tween starts.
            if (this.mapObject.currentLevel.sprites.Length > 0)
            {
                sprite = this.mapObject.currentLevel.sprites[0];
            }
            else if (this.mapObject.upgrade.mapObjectUpgrade != null)
            {
                sprite = this.mapObject.upgrade.mapObjectUpgrade.sprites[0];
            }

            if (sprite == null)
            {
                return;
            }

            // Turning the blink on ping-pongs the value up to 0.3 and back. Turning it off starts
            // from the current darkening and eases to 0. The lerp below gives red = 1 - f, so f =
            // 1 - red: a red of 0.7 fades from 0.3 back to 0.
            var value = on ? (Tween.TweenValue)Tween.Value(0.75F, 0.0F).To(0.3F).PingPong : Tween.Value(0.2F, 0.0F).From(1.0F - sprite.color.r).To(0.0F);
            value.OnUpdate(delegate (float f)
                {
                    // f moves each colour from white toward black. Each sprite keeps its own
                    // alpha, so invisible sprites stay invisible.
                    var color = Color.Lerp(Color.white, Color.black, f);

                    foreach (var levelSprite in this.mapObject.currentLevel.sprites)
                    {
                        color.a = levelSprite.color.a;
                        levelSprite.color = color;
                    }

                    if (this.mapObject.upgrade.mapObjectUpgrade != null)
                    {
                        foreach (var upgradeSprite in this.mapObject.upgrade.mapObjectUpgrade.sprites)
                        {
                            color.a = upgradeSprite.color.a;
                            upgradeSprite.color = color;
                        }
                    }
                })
                .Target(this.mapObject)
                .Ease(Tween.Ease.easeInOutQuad)
                .Tags("blink")
                .Start();
        }

        private void Bounce()
        {
            // Objects with no active level neither bounce nor play a sound.
            if (this.mapObject.currentLevel == null)
            {
                return;
            }

            if (this.mapObject.currentLevel.selectParticles != null)
            {
                var particles = this.mapObject.currentLevel.selectParticles;
                // The particles restart only when they are idle or inactive. After their duration
                // plus 0.04 they are hidden again. The null check covers particles destroyed in
                // the meantime.
                if (!particles.isPlaying || !particles.gameObject.activeSelf)
                {
                    var r = particles.GetComponent<Renderer>();
                    r.sortingLayerName = "buildings";
                    r.sortingOrder = 11;

                    particles.gameObject.SetActive(true);
                    particles.Play();

                    Tween
                        .Delay(particles.main.duration + 0.04f, () =>
                        {
                            if (particles != null)
                                particles.gameObject.SetActive(false);
                        })
                        .Start();
                }
            }

            // Earlier branches win, so specific identifiers take their fixed sounds. Roads play no
            // sound. Any other identifier tries "building_<identifier without trailing
            // numbers>_select" and falls back to the generic "building_select".
            if (this.mapObject.identifier == "b_magicSphere")
            {
                SoundManager.PlaySFX("building_sphere_select");
            }
            else if (this.mapObject.identifier.StartsWith("flowerbed") || this.mapObject.identifier == "d_appleTree")
            {
                SoundManager.PlaySFX("building_bush_tree_1_select");
            }
            else if (this.mapObject.identifier.StartsWith("flowervase") || this.mapObject.identifier == "flowerpot")
            {
                SoundManager.PlaySFX(SoundManager.LoadFromGroup("building_flowerpot_select"));
            }
            else if(this.mapObject.identifier.StartsWith("pumpkin1"))
            {
                SoundManager.PlaySFX("building_pumpkin1_select");
            }
            else if (this.mapObject.identifier.StartsWith("d_bush") || this.mapObject.identifier.StartsWith("dl_bush"))
            {
                SoundManager.PlaySFX("building_bush_tree_3_select");
            }
            else if (this.mapObject.identifier.StartsWith("d_tree") || this.mapObject.identifier.StartsWith("dl_tree"))
            {
                SoundManager.PlaySFX("building_bush_tree_2_select");
            }
            else if (this.mapObject.identifier.StartsWith("dl_stone"))
            {
                SoundManager.PlaySFX("building_stone_select");
            }
            else if (this.mapObject.identifier != "road")
            {
                var clip = SoundManager.Load($"building_{this.mapObject.identifier.WithoutTrailingNumbers()}_select");
                if (clip != null)
                {
                    SoundManager.PlaySFX(clip);
                }
                else
                {
                    SoundManager.PlaySFX("building_select");
                }
            }

            // The bottom y comes from the first level sprite's bounds, or from the upgrade's first
            // column sprite, and otherwise stays 0.
            var bottomPosition = 0.0F;
            if (this.mapObject.currentLevel.sprites.Length > 0)
            {
                bottomPosition = this.mapObject.currentLevel.sprites[0].GetBounds().min.y;
            }
            else if (this.mapObject.upgrade.mapObjectUpgrade != null)
            {
                bottomPosition = this.mapObject.upgrade.mapObjectUpgrade.columnSprites[0].GetBounds().min.y;
            }

            // Each level object moves to y = -0.1 × bottom and squashes to scale (0.8, 1.1), then
            // eases back to y 0 and scale 1. For example, a bottom of -2 lifts the object to y 0.2
            // first. Only the scale tween carries the "map" tag.
            ForEachLevelObject(
                t =>
                {
                    Tween.Move(t, 0.075F, 0.03F)
                        .ToY(-0.1F * bottomPosition)
                        .Start();

                    Tween.Scale(t, 0.075F, 0.03F)
                        .To(0.8F, 1.1F)
                        .OnComplete(() =>
                            {
                                Tween.Move(t, 0.1F, 0.0F)
                                    .ToY(0.0F)
                                    .Start();

                                Tween.Scale(t, 0.1F, 0.0F)
                                    .To(1.0F, 1.0F)
                                    .Start();
                            })
                        .Tags("map")
                        .Start();
                });
        }
    }
}
