/*
 * Recomputes the maximum building count in the global resource state after the base handler runs,
 * when the building is built and whenever work stops or starts.
 */
using UnityEngine;

using Game;

namespace Map.Buildings
{
	public class Windpower : Base
	{
		public int addBuildingsCount = 3;

		public override void OnBuild()
		{
			base.OnBuild();
			Game.State.current.resources.UpdateMaxCountBuildings();
		}

		public override void OnStopWork()
		{
			base.OnStopWork();
			Game.State.current.resources.UpdateMaxCountBuildings();
		}

		public override void OnStartWork()
		{
			base.OnStartWork();
			Game.State.current.resources.UpdateMaxCountBuildings();
		}
	}
}
