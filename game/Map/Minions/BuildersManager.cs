/*
 * An empty component type that Builder instances refer to.
 */
using UnityEngine;

namespace Map.Minions
{
	public class BuildersManager : MonoBehaviour
	{
	}
}
