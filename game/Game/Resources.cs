/*
 * Tracks resource amounts and storage limits for the current game, plus building counts read off
 * the map. ResourceTypeExtension decodes a resource's integer value: the tens digit is its
 * category and the ones digit is its level. Resources loads amounts from the prefs Hashtable
 * "resources", keeps a typed copy and a running total, and clamps writes against capacities that
 * UpdateStorages recomputes from storage buildings on the map. UpdateStorages must run before
 * amounts can grow, because both capacities start at zero. The building counters are filled only
 * by their Update methods and are read through the properties.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Map.Buildings;
using Game;

namespace Game
{
    public static class ResourceTypeExtension
    {
        /// <summary>
        /// Holds 24 types: six levels for each of four categories, listed category by category.
        /// </summary>
        public static readonly ResourceType[] allResources = new[]
        {
            ResourceType.Metal1, ResourceType.Metal2, ResourceType.Metal3, ResourceType.Metal4, ResourceType.Metal5, ResourceType.Metal6,
            ResourceType.Mushroom1, ResourceType.Mushroom2, ResourceType.Mushroom3, ResourceType.Mushroom4, ResourceType.Mushroom5, ResourceType.Mushroom6,
            ResourceType.Water1, ResourceType.Water2, ResourceType.Water3, ResourceType.Water4, ResourceType.Water5, ResourceType.Water6,
            ResourceType.Stone1, ResourceType.Stone2, ResourceType.Stone3, ResourceType.Stone4, ResourceType.Stone5, ResourceType.Stone6
        };

        /// <summary>
        /// Returns the highest level reachable in the type's category. The tens digit picks a
        /// master-house identifier, that identifier's recorded max building level is looked up, and
        /// one is added, clamped to 1..6. For a value of 23 the tens digit 2 picks
        /// "b_masterHouse_emerald", and a stored level of 2 gives 3. A missing entry, or a tens
        /// digit outside 1..4, gives 1.
        /// </summary>
        public static int GetMaxLevel(this ResourceType type)
        {
            string identifier = null;

            switch((int)type / 10)
            {
                case 1:
                    identifier = "b_masterHouse_gold";
                    break;
                case 2:
                    identifier = "b_masterHouse_emerald";
                    break;
                case 3:
                    identifier = "b_masterHouse_water";
                    break;
                case 4:
                    identifier = "b_masterHouse_ruby";
                    break;
            }

            int instance = 0;

            if (identifier != null && Main.Instance.map.MapObjectsController.buildingsMaxLevel != null)
                Main.Instance.map.MapObjectsController.buildingsMaxLevel.TryGetValue(identifier, out instance);
            
            return Mathf.Clamp(instance + 1, 1, 6);
        }

        public static int GetLevel(this ResourceType type)
        {
            // The ones digit is the level, clamped to 1..6, so 23 gives 3 and 20 gives 1.
            return Mathf.Clamp((int)type % 10, 1, 6);
        }

        public static string GetColorName(this ResourceType type)
        {
            string color;

            // Values up to 16 are Yellow, 21..26 are Green, 31..36 are Blue, and everything else
            // is Red. The level is then appended, so 23 yields "Green3".
            if ((int)type <= 16)
            {
                color = "Yellow";
            }
            else if ((int)type >= 21 && (int)type <= 26)
            {
                color = "Green";
            }
            else if ((int)type >= 31 && (int)type <= 36)
            {
                color = "Blue";
            }
            else
            {
                color = "Red";
            }

            return color + GetLevel(type);
        }

        public static bool IsSameCategory(ResourceType type1, ResourceType type2)
        {
            // Compares tens digits, so 21 and 26 match while 16 and 21 do not.
            return ((int)type1 / 10) == ((int)type2 / 10); 
        }
    }

    public class Resources : IEnumerable
    {
        #region Private variables

        /// <summary>
        /// Base capacity before any storage building adds to it.
        /// </summary>
        private const int INITIAL_MAX_COUNT = 30;

        private Dictionary<ResourceType, int> resources;
        private Hashtable resourcesData;

        private Prefs.Data prefs;

        private int baseResourcesMaxCount;
        private int advancedResourcesMaxCount;

        /// <summary>
        /// Sum of all amounts. The setter keeps it in step, and UpdateStorages uses it to fill the
        /// storage visuals.
        /// </summary>
        private int totalCount;
        #endregion

        public Resources(Prefs.Data prefs)
        {
            this.prefs = prefs;
            resourcesData = prefs.Get<Hashtable>("resources", null);

            if (resourcesData == null)
            {
                resourcesData = new Hashtable();
                prefs.Set("resources", resourcesData);
            }

            totalCount = 0;
            resources = new Dictionary<ResourceType, int>(resourcesData.Count);

            foreach (DictionaryEntry entry in resourcesData)
            {
                int value = (int) entry.Value;
                ResourceType key = (ResourceType) (int) entry.Key;

                resources[key] = value;
                totalCount += value;
            }
        }

        public int this[ResourceType resourceType]
        {
            get
            {
                int value = 0;

                resources.TryGetValue(resourceType, out value);

                return value;
            }
            set
            {
                // The cap only blocks growth. With capacity 30 and a current amount of 40, setting
                // 35 stores 35, while setting 50 stores 30. Until UpdateStorages has run the
                // capacity is 0, so an increase from 0 is cut back to 0.
                int maxCount = GetResourceStorageCapacity(resourceType);
                int newValue = value;
                int currentValue = this[resourceType];

                // если привышается лимит, то ставим максимум
                if (newValue > maxCount && newValue > currentValue)
                {
                    newValue = maxCount;
                }
                else
                    // не даем уйти в минус
                    if (newValue < 0) newValue = 0;

                // An unchanged value writes nothing and leaves prefs.dirty alone.
                if (currentValue != newValue)
                {
                    resources[resourceType] = newValue;

                    resourcesData[(int)resourceType] = newValue;

                    totalCount += newValue - currentValue;

                    prefs.dirty = true;
                }
            }
        }

        public int GetResourceStorageCapacity(ResourceType resourceType)
        {
            // Level-1 types (ones digit 1) use the base capacity; all higher levels share the
            // advanced capacity.
            return ((int) resourceType % 10 == 1) ? baseResourcesMaxCount : advancedResourcesMaxCount;
        }

        public void UpdateStorages()
        {
            Map.Map map = Main.Instance.map;

            // Capacities are rebuilt from scratch on every call.
            baseResourcesMaxCount = INITIAL_MAX_COUNT;
            advancedResourcesMaxCount = 0;
            // count starts at the total amount and is spent storage by storage to decide how full
            // each one looks.
            int count = totalCount;

            map.MapObjectsController.mapObjects.ForEach((Map.MapObject mo) =>
            {
                if (mo.identifier == "b_storage" || mo.identifier == "b_playerHouse")
                {
                    Map.StorageLevel level = mo.currentLevel as Map.StorageLevel;

                    if (level != null)
                    {
                        baseResourcesMaxCount += level.baseStorage;
                        advancedResourcesMaxCount += level.advancedStorage;

                        // Each instance adds the level's per-instance extra on top of the level's
                        // own values.
                        if (mo.instance > 0)
                        {
                            baseResourcesMaxCount += level.baseStorageAdditional * mo.instance;
                            advancedResourcesMaxCount += level.advancedStorageAdditional * mo.instance;
                        }

                        Storage storage = mo.building as Storage;

                        if (storage != null)
                        {
                            int baseStorage = level.baseStorage + level.baseStorageAdditional * mo.instance;
                            int advancedStorage = level.advancedStorage + level.advancedStorageAdditional * mo.instance;
                            // Visual capacity of this building: base storage for four level-1
                            // types, plus advanced storage for every higher level in each
                            // category. With all four max levels at 3, this is base*4 +
                            // advanced*8.
                            int maxCount = baseStorage * 4 + advancedStorage * (ResourceType.Metal1.GetMaxLevel() - 1 + ResourceType.Mushroom1.GetMaxLevel() - 1 + ResourceType.Stone1.GetMaxLevel() - 1 + ResourceType.Water1.GetMaxLevel() - 1);

                            int stage = 0;

                            if (!mo.upgrade.Upgrading())
                            {
                                // Active stages scale with how much of the remaining count this
                                // building holds. With 4 stages, count 60 and maxCount 100,
                                // RoundToInt(5 * 0.6) = 3 stages show. A building that is being
                                // upgraded shows none.
                                stage = Mathf.RoundToInt((storage.fillingStages.Length + 1) * Mathf.Clamp01((float)count / maxCount));
                            }

                            for (int i = 0; i < storage.fillingStages.Length; i++)
                            {
                                storage.fillingStages[i].SetActive(i < stage);
                            }

                            // Later storages see only what this one did not hold, so once count
                            // drops to zero or below they show as empty.
                            count -= maxCount;
                        }
                    }
                }
            });
        }

		public int MaxCountBuildings
		{
			get{ return maxCountBuildings; }
		}

		public int CountBuildings
		{
			get{ return countBuildings; }
		}

		public void UpgrateCountBuildings()
		{
			Map.Map map = Main.Instance.map;

			int count = 0;

			map.MapObjectsController.mapObjects.ForEach((Map.MapObject mo) => 
				{
					// Counts every map object that is neither a decoration nor broken.
					if(!mo.isDecoration && !mo.broken )
					{
						count++;
					}
				});
			countBuildings = count;
		}

		public void UpdateMaxCountBuildings()
		{
			Map.Map map = Main.Instance.map;

			int count = 0; 

			map.MapObjectsController.mapObjects.ForEach((Map.MapObject mo) =>
				{
					// Each b_windPower adds its addBuildingsCount whether or not it needs a road
					// connection.
					if(mo.identifier == "b_windPower" && mo.isNeedRoadConnect)
					{
						count+=(mo.building as Windpower).addBuildingsCount;
					}
					else if (mo.identifier == "b_windPower" && !mo.isNeedRoadConnect)
					{
						count+=(mo.building as Windpower).addBuildingsCount;
					}
				});
			maxCountBuildings =  count;
		}

        int maxCountBuildings;

        int countBuildings;

        IEnumerator IEnumerable.GetEnumerator()
        {
            return resources.GetEnumerator();
        }

        /// <summary>
        /// Static form of the extension method.
        /// </summary>
        public static int GetMaxLevel(Game.ResourceType res)
        {
            return res.GetMaxLevel();
        }
    }
}
