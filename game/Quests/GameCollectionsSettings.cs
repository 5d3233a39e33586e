/*
 * Tracks which collection items the player owns. Single items and composite items, which are
 * assembled from single parts and may carry a building reward, serialize to and from Hashtables.
 * On Load the manager merges the config's full catalogue with the saved used list into current
 * lists that hold live counts. Every change to a count is saved immediately and refreshes the
 * collector house informer. Assembling a composite through a building placement depends on the
 * order StartRewardBuildingProcess, then the map's completed or canceled event, delivered by the
 * handlers that MakeSubscriptions attaches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Map;
using Map.Buildings;
using UnityEngine;

namespace Quests {
    /// <summary>
    /// Parts holds the ids of the single items needed to assemble this item; Count &gt; 0 marks it
    /// as already assembled.
    /// </summary>
    [System.Serializable]
    public class CollectionCompositeItemDescription : CollectionItemDescription {
        /// <summary>
        /// Stored as its int value under "buildtype" by ToHashtable and read back from it by
        /// SetHashtable.
        /// </summary>
        public enum CollectionBuildingReward {
            Auto = 0x1,
            Manual = 0x2
        }

        public CollectionBuildingReward BuildingRewardType = CollectionBuildingReward.Auto;
        public List<string> Parts = new List<string>();
        public BuildingDescription BuildingReward = new BuildingDescription();
        public bool IsCleanTerritory = false;
        public List<Vector2> CleanTerritoryPositions = new List<Vector2>();

        /// <summary>
        /// Declared with new, so it runs only through a reference typed as the composite class;
        /// through a CollectionItemDescription reference the base Clone runs. The lists are copied,
        /// but only the Id of BuildingReward is carried over to a fresh BuildingDescription.
        /// </summary>
        public new CollectionCompositeItemDescription Clone()
        {
            var other = new CollectionCompositeItemDescription();
            other.Id = this.Id + "_clone";
            other.SortId = this.SortId;
            other.DescId = this.DescId;
            other.Count = this.Count;

            other.Parts = new List<string>(this.Parts);
            other.BuildingRewardType = BuildingRewardType;
            other.BuildingReward = new BuildingDescription();
            other.BuildingReward.Id = BuildingReward.Id;
            other.IsCleanTerritory = IsCleanTerritory;
            other.CleanTerritoryPositions = new List<Vector2>(CleanTerritoryPositions);

            return other;
        }

        /// <summary>
        /// Adds parts, buildtype, building, isclean and ctpositions to the base keys id, sortid,
        /// descid and count.
        /// </summary>
        public override Hashtable ToHashtable()
        {
            Hashtable result = base.ToHashtable();
            var ht_partnames = new ArrayList();
            foreach (var partName in this.Parts) {
                ht_partnames.Add(partName);
            }

            result["parts"] = ht_partnames;
            result["buildtype"] = (int) BuildingRewardType;
            result["building"] = BuildingReward.ToHashtable();
            result["isclean"] = IsCleanTerritory;
            var ht_ctpositions = new ArrayList();
            // Each position becomes a small Hashtable holding float ct_x and ct_y values.
            foreach (var vector2 in CleanTerritoryPositions) {
                ht_ctpositions.Add(new Hashtable {
                    {"ct_x", vector2.x},
                    {"ct_y", vector2.y}
                });
            }

            result["ctpositions"] = ht_ctpositions;
            return result;
        }

        /// <summary>
        /// Parts read from the table are appended to whatever Parts already holds. buildtype,
        /// building, isclean and ctpositions are optional, and fields whose key is absent keep
        /// their current values.
        /// </summary>
        public override void SetHashtable(Hashtable ht)
        {
            base.SetHashtable(ht);
            ArrayList partArray = ht.Get<ArrayList>("parts", new ArrayList());
            foreach (string partName in partArray) {
                this.Parts.Add(partName);
            }

            if (ht.ContainsKey("buildtype")) {
                BuildingRewardType = (CollectionBuildingReward) int.Parse(ht["buildtype"].ToString());
            }

            if (ht.ContainsKey("building")) {
                BuildingReward.SetHashtable(ht["building"] as Hashtable);
            }

            if (ht.ContainsKey("isclean")) {
                IsCleanTerritory = bool.Parse(ht["isclean"].ToString());
            }

            if (ht.ContainsKey("ctpositions")) {
                ArrayList positions_ht = ht.Get<ArrayList>("ctpositions", new ArrayList());
                foreach (Hashtable pos_ht in positions_ht) {
                    // The (float) casts unbox, so the stored values must be boxed floats, which is
                    // what ToHashtable writes.
                    CleanTerritoryPositions.Add(new Vector2((float) pos_ht["ct_x"], (float) pos_ht["ct_y"]));
                }
            }
        }
    }

    /// <summary>
    /// Count is how many of this item the player has collected; 0 means not collected.
    /// </summary>
    [System.Serializable]
    public class CollectionItemDescription {
        [SerializeField]
        public int Count = 0;
        [SerializeField]
        public string Id = "some_thing";
        [SerializeField]
        public int SortId = -1;
        [SerializeField]
        public string DescId = string.Empty;

        /// <summary>
        /// The copy's Id gets a "_clone" suffix, so it no longer matches the original by Id.
        /// </summary>
        public CollectionItemDescription Clone()
        {
            return new CollectionItemDescription {
                Id = this.Id + "_clone",
                SortId = this.SortId,
                DescId = this.DescId,
                Count = this.Count
            };
        }

        public virtual Hashtable ToHashtable()
        {
            return new Hashtable {
                {"id", Id},
                {"sortid", SortId},
                {"descid", DescId},
                {"count", Count}
            };
        }        

        public virtual void SetHashtable(Hashtable ht)
        {
            // id, sortid and descid are read without a presence check; count is read only when
            // non-null, otherwise Count keeps its value.
            Id = ht["id"].ToString();
            SortId = int.Parse(ht["sortid"].ToString());
            DescId = ht["descid"].ToString();
            if (ht["count"] != null) {
                Count = int.Parse(ht["count"].ToString());
            }
        }
    }

    public class GameCollectionsManager {
        /// <summary>
        /// The All arrays hold the config catalogue; the Used arrays hold the saved progress, which
        /// after Save contains only items with Count &gt; 0.
        /// </summary>
        private CollectionItemDescription[] m_AllCollectionSingleItems;
        private CollectionCompositeItemDescription[] m_AllCollectionCompositeItems;
        private CollectionItemDescription[] m_UsedCollectionSingleItems;
        private CollectionCompositeItemDescription[] m_UsedCollectionCompositeItems;

        /// <summary>
        /// One entry per catalogue item carrying its live count; the getters hand out these same
        /// lists, not copies.
        /// </summary>
        private List<CollectionItemDescription> m_CurrentCollectionSingleItems = new List<CollectionItemDescription>();
        private List<CollectionCompositeItemDescription> m_CurrentCollectionCompositeItems = new List<CollectionCompositeItemDescription>();
        /// <summary>
        /// The composite whose reward building is being placed; Start sets it, the completed event
        /// consumes it and the canceled event clears it.
        /// </summary>
        private CollectionCompositeItemDescription m_AssemblingCompositeItem;

        public List<CollectionItemDescription> CurrentCollectionSingleItems {
            get { return m_CurrentCollectionSingleItems; }
        }

        public List<CollectionCompositeItemDescription> CurrentCollectionCompositeItems {
            get { return m_CurrentCollectionCompositeItems; }
        }

        /// <summary>
        /// These are C# events, so calling this twice attaches each handler twice;
        /// ReleaseSubscriptions removes one attachment per call.
        /// </summary>
        public void MakeSubscriptions()
        {
            var map = Map.Map.Instance;
            map.MapBuildingProcessController.OnBuildingProcessCanceled += OnRewardBuildingProcessCanceled;
            map.MapBuildingProcessController.OnBuildingProcessCompleted += OnRewardBuildingProcessCompleted;
        }

        public void ReleaseSubscriptions()
        {
            var map = Map.Map.Instance;
            map.MapBuildingProcessController.OnBuildingProcessCanceled -= OnRewardBuildingProcessCanceled;
            map.MapBuildingProcessController.OnBuildingProcessCompleted -= OnRewardBuildingProcessCompleted;
        }

        private void OnRewardBuildingProcessCanceled(Map.MapObject mo)
        {
            CancelRewardBuildingProcess();
        }

        private void OnRewardBuildingProcessCompleted(Map.MapObject mo)
        {
            CompleteRewardBuildingProcess();
        }

        public void Load()
        {
            this.m_AllCollectionSingleItems = GameCollectionsConfig.Instance.SingleItemsAllList.ToArray();
            this.m_UsedCollectionSingleItems = GameCollectionsConfig.Instance.SingleItemsUsedList.ToArray();
            m_CurrentCollectionSingleItems = new List<CollectionItemDescription>();
            foreach (var descr in this.m_AllCollectionSingleItems) {
                var newCollItem = new CollectionItemDescription();
                newCollItem.Id = descr.Id;
                newCollItem.SortId = descr.SortId;
                newCollItem.DescId = descr.DescId;
                var colItem = Array.Find(this.m_UsedCollectionSingleItems, item => item.Id == descr.Id);
                if (colItem != null) {
                    // Any item in the used list counts as collected: a saved Count of 0 becomes 1,
                    // a saved Count of 3 stays 3, and items missing from the used list get 0.
                    if (colItem.Count == 0) {
                        newCollItem.Count = 1;
                    } else {
                        newCollItem.Count = colItem.Count;
                    }
                } else {
                    newCollItem.Count = 0;
                }

                this.m_CurrentCollectionSingleItems.Add(newCollItem);
            }

            this.m_AllCollectionCompositeItems = GameCollectionsConfig.Instance.CompositeItemsAllList.ToArray();
            this.m_UsedCollectionCompositeItems = GameCollectionsConfig.Instance.CompositeItemsUsedList.ToArray();
            m_CurrentCollectionCompositeItems = new List<CollectionCompositeItemDescription>();
            foreach (var descr in this.m_AllCollectionCompositeItems) {
                var newCollItem = new CollectionCompositeItemDescription();
                newCollItem.Id = descr.Id;
                newCollItem.SortId = descr.SortId;
                newCollItem.DescId = descr.DescId;
                newCollItem.Parts = new List<string>(descr.Parts);
                newCollItem.BuildingRewardType = descr.BuildingRewardType;
                // This shares the config entry's BuildingReward object instead of copying it.
                newCollItem.BuildingReward = descr.BuildingReward;
                newCollItem.IsCleanTerritory = descr.IsCleanTerritory;
                newCollItem.CleanTerritoryPositions = new List<Vector2>(descr.CleanTerritoryPositions);

                var colItem = Array.Find(this.m_UsedCollectionCompositeItems, item => item.Id == descr.Id);
                if (colItem != null) {
                    if (colItem.Count == 0) {
                        newCollItem.Count = 1;
                    } else {
                        newCollItem.Count = colItem.Count;
                    }
                } else {
                    newCollItem.Count = 0;
                }

                this.m_CurrentCollectionCompositeItems.Add(newCollItem);
            }

            // The informer is refreshed as soon as counts are loaded.
            UpdateCollectionerHouse();
        }

        /// <summary>
        /// Only items with Count &gt; 0 are written, and composite entries keep just id, descid,
        /// sortid and count, not their parts or building.
        /// </summary>
        public void Save()
        {
            var usedList = new List<CollectionItemDescription>();
            foreach (var fItem in this.m_CurrentCollectionSingleItems) {
                if (fItem.Count > 0) {
                    var usedItem = new CollectionItemDescription();
                    usedItem.Id = fItem.Id;
                    usedItem.DescId = fItem.DescId;
                    usedItem.SortId = fItem.SortId;
                    usedItem.Count = fItem.Count;
                    usedList.Add(usedItem);
                }
            }

            this.m_UsedCollectionSingleItems = usedList.ToArray();
            GameCollectionsConfig.Instance.SingleItemsUsedList = new List<CollectionItemDescription>(this.m_UsedCollectionSingleItems);

            var usedCompositeList = new List<CollectionCompositeItemDescription>();
            foreach (var fItem in this.m_CurrentCollectionCompositeItems) {
                if (fItem.Count > 0) {
                    var usedItem = new CollectionCompositeItemDescription();
                    usedItem.Id = fItem.Id;
                    usedItem.DescId = fItem.DescId;
                    usedItem.SortId = fItem.SortId;
                    usedItem.Count = fItem.Count;
                    usedCompositeList.Add(usedItem);
                }
            }

            this.m_UsedCollectionCompositeItems = usedCompositeList.ToArray();
            GameCollectionsConfig.Instance.CompositeItemsUsedList = new List<CollectionCompositeItemDescription>(this.m_UsedCollectionCompositeItems);
            // Persists both used lists through the config after they have been replaced.
            GameCollectionsConfig.Instance.SaveUsed();
        }

        /// <summary>
        /// The id must exist in the current single items; the count is raised by one, saved, and
        /// the informer refreshed.
        /// </summary>
        public void RevealNewCollectionItem(string id)
        {
            var colItem = this.m_CurrentCollectionSingleItems.Find(d => d.Id == id);
            colItem.Count++;
            Save();
            UpdateCollectionerHouse();
        }

        /// <summary>
        /// This only records the item; a second call before completion or cancel replaces the
        /// first.
        /// </summary>
        public void StartRewardBuildingProcess(CollectionCompositeItemDescription itemDescr)
        {
            m_AssemblingCompositeItem = itemDescr;
        }

        /// <summary>
        /// Does nothing if no item was recorded, for example after a cancel or a completion with
        /// nothing started.
        /// </summary>
        public void CompleteRewardBuildingProcess()
        {
            if (m_AssemblingCompositeItem != null) {
                AssembleCompositeItem(m_AssemblingCompositeItem);
                m_AssemblingCompositeItem = null;

                UpdateCollectionerHouse();
            }
        }

        public void CancelRewardBuildingProcess()
        {
            m_AssemblingCompositeItem = null;
        }

        public void AssembleCompositeItem(CollectionCompositeItemDescription itemDescr)
        {
            // добавили собирание предмета    
            var cItem = this.m_CurrentCollectionCompositeItems.Find(d => d.Id == itemDescr.Id);
            cItem.Count++;
            Save();
            UpdateCollectionerHouse();
        }

        /// <summary>
        /// The informer is true when at least one composite can be assembled; the scan stops at the
        /// first one found.
        /// </summary>
        private void UpdateCollectionerHouse()
        {
            bool availableComposite = false;
            foreach (var fullCompositeItem in m_CurrentCollectionCompositeItems) {
                availableComposite = CanAssembleComposite(fullCompositeItem);
                if (availableComposite) break;
            }

            var collectionerHouseObject = Map.Map.Instance.MapObjectsController.FindExistingObject("b_collectorHouse");
            // The update is skipped when no collector house is placed or when the current state is
            // alien.
            if (collectionerHouseObject != null && !Game.State.current.isAlien) {
                var collectionerHouse = collectionerHouseObject.GetComponent<Map.Buildings.CollectionerHouse>();
                collectionerHouse.UpdateInformer(availableComposite);
            }
        }

        /// <summary>
        /// For example, with parts a and b where a has Count 2 and b has Count 0, the result is
        /// false. A composite with Count 0 and no parts returns true, and every part id must exist
        /// among the single items.
        /// </summary>
        public bool CanAssembleComposite(CollectionCompositeItemDescription compositeItem)
        {
            // Проверяем, что он еще не собран полностью (максимально открыт)
            // а также если ли все компоненты в странице с сундуками, то предмет можно собирать
            var fullyAssembled = compositeItem.Count > 0;
            bool canAssemble = true;

            if (!fullyAssembled)
                foreach (var part in compositeItem.Parts) {
                    var singlePart = this.m_CurrentCollectionSingleItems.Find(s => s.Id == part);
                    if (singlePart.Count == 0) {
                        canAssemble = false;
                        break;
                    }
                }

            return !fullyAssembled && canAssemble;
        }

        /// <summary>
        /// If several composites reward the same building, the last one in the list wins; returns
        /// null when none do.
        /// </summary>
        public CollectionCompositeItemDescription GetCompositeItemWithBuildingPrize(string buildingId)
        {
            CollectionCompositeItemDescription compositeItem = null;
            foreach (var cItem in this.m_CurrentCollectionCompositeItems) {
                if (cItem.BuildingReward.Id == buildingId) {
                    compositeItem = cItem;
                }
            }

            return compositeItem;
        }

        /// <summary>
        /// Sums Count over every composite rewarding this building, so two assembled composites
        /// with the same building give 2.
        /// </summary>
        public int GetBuildingPrizeAmount(string buildingId)
        {
            int count = 0;
            foreach (var cItem in this.m_CurrentCollectionCompositeItems) {
                if (cItem.BuildingReward.Id == buildingId) {
                    count += cItem.Count;
                }
            }

            return count;
        }
    }
}
