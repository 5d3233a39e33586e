/*
 * A Minion that holds its BuildersManager, assigned at runtime.
 */
using UnityEngine;

namespace Map.Minions
{
	public class Builder : Minion
	{
		[System.NonSerialized]
		public BuildersManager buildersManager;
	}
}
