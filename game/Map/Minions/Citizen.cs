/*
 * A Minion subtype that CitizensManager spawns; it adds no members.
 */
using UnityEngine;

namespace Map.Minions
{
	public class Citizen : Minion
	{
	}
}
