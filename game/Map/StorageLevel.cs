/*
 * Level data adding base and advanced storage amounts and their additional amounts.
 */
using UnityEngine;

namespace Map
{
	public class StorageLevel : MapObjectLevel
	{
		public int baseStorage;
		public int advancedStorage;
		public int baseStorageAdditional;
		public int advancedStorageAdditional;
	}
}
