/*
 * Runs the base click effects each time the object is enabled.
 */
using UnityEngine;

namespace Game.Windows.UnityGui
{
	public class UnityUISimplePlaySound : UnityUISimpleBase
	{
		private void OnEnable()
		{
			StartEvents();
		}
	}
}
