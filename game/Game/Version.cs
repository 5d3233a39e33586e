/*
 * Singleton holding the store this build targets, a version number and per-store URLs, all set
 * through serialized fields.
 */
using UnityEngine;

namespace Game
{
	public class Version : Singleton<Version>
	{
        public enum Store
        {
            apple,
            amazon,
            google
        }

        [System.Serializable]
        public class StoreUrl
        {
            public Store store;
            public string url;
        }

        public Store store;
		public int version = 0;
        public StoreUrl[] storeUrls;
    }
}
