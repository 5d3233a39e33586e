/*
 * Shows a progress bar and a looping sound while the map object's crafting slot is busy, polling
 * every half second after a one second delay. The progressHud field also records whether crafting
 * was running: a busy slot with no bar starts the effects, and an idle slot with a bar tears them
 * down and shows the informer. Upgrades pause crafting when they start and resume it when they
 * finish or are cancelled.
 */
using Game;
using UnityEngine;

namespace Map.Buildings
{
    public class Laboratory : Base
    {
        protected global::Map.MapObjectHUD.ProgressBar progressHud;

        protected override void Start()
        {
            base.Start();

            InvokeRepeating("UpdateBuilding", 1f, 0.5f);
        }

        /// <summary>
        /// The progressHud null check turns polling into change detection, so StartCrafting and
        /// StopCrafting run once per change, not on every tick.
        /// </summary>
        protected virtual void UpdateBuilding()
        {
            if (IsCrafting())
            {
                if (progressHud == null)
                {
                    progressHud = (global::Map.MapObjectHUD.ProgressBar)mapObject.CreateHUD("ProgressBar");
                    StartCrafting();
                }

                UpdateProgress();
            }
            else
            {
                if (progressHud != null)
                {
                    mapObject.RemoveHUD("ProgressBar");
                    progressHud = null;

                    if (mapObject.gameObject.GetComponent<AudioSource>() != null)
                    {
                        // The sound fades out over half a second before it stops, and only when
                        // the object has an AudioSource.
                        SoundManager.CrossOut(0.5f, mapObject.gameObject, () =>
                        {
                            SoundManager.StopSFXObject(mapObject.gameObject);
                        });
                    }

                    StopCrafting();
                }
            }
        }

        protected virtual void StartCrafting()
        {
            SoundManager.PlaySFXLoop(mapObject.gameObject, "laboratory_building_tesla", true);
        }

        protected virtual void StopCrafting()
        {
            ShowInformer();
        }

        protected virtual bool IsCrafting()
        {
            return State.current.bonuses.craftings[mapObject.instance].IsCrafting();
        }

        protected virtual void UpdateProgress()
        {
            var crafting = State.current.bonuses.craftings[mapObject.instance].craftings[0];
            // The whole seconds left are raised by one, so 4.7 seconds remaining shows as 5.
            progressHud.SetProgress((int)crafting.CurentLeftTime + 1, crafting.craftTime);
        }

        public override void ShowInformer()
        {
            // HUD state is refreshed first, so the crafting check below sees the current slot.
            UpdateBuilding();
            
            if (informer == null && !IsCrafting())
            {
                base.ShowInformer();
            }
        }

        public override void OnUpgradeStart()
        {
            base.OnUpgradeStart();
            State.current.bonuses.craftings[mapObject.instance].PauseCraft();
        }

        public override void OnUpgrade()
        {
            SoundManager.StopSFXObject(mapObject.gameObject);
            base.OnUpgrade();
            State.current.bonuses.craftings[mapObject.instance].ResuseCarft();

            if (IsCrafting())
            {
                StartCrafting();
            }                
        }

        public override void OnUpgradeCancel()
        {
            SoundManager.StopSFXObject(mapObject.gameObject);
            base.OnUpgradeCancel();
            State.current.bonuses.craftings[mapObject.instance].ResuseCarft();

            if (IsCrafting())
            {
                StartCrafting();
            }                
        }
    }
}
