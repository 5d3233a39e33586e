/*
 * Academy building whose crafting state lives in State.current.passiveBonuses.craftings, indexed
 * by this map object's instance. Starting an upgrade pauses that crafting. Finishing or cancelling
 * the upgrade stops the object's sound effects, resumes the crafting, and restarts crafting when
 * it is still active.
 */
using UnityEngine;
using Game;

namespace Map.Buildings
{
	public class Academy : Laboratory
	{
		protected override void StartCrafting()
		{
		}

		protected override bool IsCrafting()
		{
			// Reads passiveBonuses, as the upgrade hooks below do when they pause and resume
			// crafting.
			return State.current.passiveBonuses.craftings[this.mapObject.instance].IsCrafting();
		}

		protected override void UpdateProgress()
		{
			// Only the first craft is shown. Left time is truncated and raised by one, so 4.7 s
			// left shows as 5 against craftTime.
			BonusesCrafting.Craft craft = State.current.passiveBonuses.craftings[this.mapObject.instance].craftings[0];
			this.progressHud.SetProgress((int)craft.CurentLeftTime + 1, craft.craftTime);
		}

		protected override void UpdateBuilding()
		{
			// Freshly created objects skip the base update.
			if (this.mapObject.newCreated)
			{
				return;
			}
			base.UpdateBuilding();
			if (this.mapObject.map.MapObjectsController.selectedObject == this.mapObject)
			{ }
		}

		public override void OnUpgradeStart()
		{
			base.OnUpgradeStart();
			State.current.passiveBonuses.craftings[this.mapObject.instance].PauseCraft();
		}

		public override void OnUpgrade()
		{
			SoundManager.StopSFXObject(this.mapObject.gameObject);
			base.OnUpgrade();
			State.current.passiveBonuses.craftings[this.mapObject.instance].ResuseCarft();
			if (this.IsCrafting())
			{
				this.StartCrafting();
			}
		}

		public override void OnUpgradeCancel()
		{
			SoundManager.StopSFXObject(this.mapObject.gameObject);
			base.OnUpgradeCancel();
			State.current.passiveBonuses.craftings[this.mapObject.instance].ResuseCarft();
			if (this.IsCrafting())
			{
				this.StartCrafting();
			}
		}
	}
}
