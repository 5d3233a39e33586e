/*
 * Recomputes storage capacity in the global resource state after the base handler runs, each time
 * an upgrade starts or is cancelled and whenever work stops or starts.
 */
using UnityEngine;

namespace Map.Buildings
{
	public class Storage : Base
	{
		public GameObject[] fillingStages;

		public override void OnUpgradeStart()
		{
			base.OnUpgradeStart();
			Game.State.current.resources.UpdateStorages();
		}

		public override void OnUpgradeCancel()
		{
			base.OnUpgradeCancel();
			Game.State.current.resources.UpdateStorages();
		}

		public override void OnStopWork()
		{
			base.OnStopWork();
			Game.State.current.resources.UpdateStorages();
		}

		public override void OnStartWork()
		{
			base.OnStartWork();
			Game.State.current.resources.UpdateStorages();
		}
	}
}
