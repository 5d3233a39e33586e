/*
 * Calls CheckSolar whenever this building starts, is built, or starts or stops working.
 */
using UnityEngine;


using Game;

namespace Map.Buildings
{
	public class Solar : Base
	{
		protected override void Start()
		{
			CheckSolar();
		}

		public override void OnBuild()
		{
			CheckSolar();
		}

		public override void OnStopWork()
		{
			CheckSolar();
		}

		public override void OnStartWork()
		{
			CheckSolar();
		}

		public void CheckSolar()
		{
		}
	}
}
