/*
 * Keeps two kinds of collection descriptions, single items and composite items. Each kind has a
 * full list from the JSON config and a used list kept in the current game state. The first
 * Instance access runs Load, which reads both used lists from Game.State.current and then calls
 * LoadInGame; SaveUsed writes them back. GetJsonData and ParseJsonData convert the two full lists
 * to and from one JSON object, and both lists are sorted by SortId after parsing. The getters look
 * entries up by Id or list their Ids.
 */
using System.Collections;
using System.Collections.Generic;
using Game;

namespace Quests
{
    public class GameCollectionsConfig : BaseGameConfig
    {
        private static GameCollectionsConfig _instance;
        public static GameCollectionsConfig Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = new GameCollectionsConfig();
                _instance.Load();
                return _instance;
            }
        }
        
        /// <summary>
        /// Full list of single items; readonly reference, refilled by ParseJsonData.
        /// </summary>
        public readonly List<CollectionItemDescription> SingleItemsAllList = new List<CollectionItemDescription>();
        /// <summary>
        /// Used single items, filled by Load from game state and written back by SaveUsed.
        /// </summary>
        public List<CollectionItemDescription> SingleItemsUsedList = new List<CollectionItemDescription>();
        
        public readonly List<CollectionCompositeItemDescription> CompositeItemsAllList = new List<CollectionCompositeItemDescription>();
        public List<CollectionCompositeItemDescription> CompositeItemsUsedList = new List<CollectionCompositeItemDescription>();
        
        public override string GetName()
        {
            return "default-collections";
        }

        /// <summary>
        /// Writes {"data":{"singleItems":[...],"compositeItems":[...]}}, with each array in current
        /// list order.
        /// </summary>
        public override string GetJsonData()
        {
            ArrayList arrayOfSingleItems = new ArrayList();
            foreach (CollectionItemDescription collection in SingleItemsAllList)
            {
                arrayOfSingleItems.Add(collection.ToHashtable());
            }

            ArrayList arrayOfCompositeItems = new ArrayList();
            foreach (CollectionCompositeItemDescription collection in CompositeItemsAllList)
            {
                arrayOfCompositeItems.Add(collection.ToHashtable());
            }
            
            Hashtable dataContainer = new Hashtable(1);
            Hashtable collectionItemsContainer = new Hashtable(2);
            collectionItemsContainer["singleItems"] = arrayOfSingleItems;
            collectionItemsContainer["compositeItems"] = arrayOfCompositeItems;
            // The outer "data" key matches what ParseJsonData reads back.
            dataContainer["data"] = collectionItemsContainer;

            string json = JSON.JsonEncode(dataContainer);
            return json;
        }


        public override void ParseJsonData(string jsonData)
        {
            // Both full lists are cleared before decoding, so a failed decode or a missing "data"
            // object leaves both empty; the used lists are not touched.
            SingleItemsAllList.Clear();
            CompositeItemsAllList.Clear();
            Hashtable jsonObject = JSON.JsonDecode(jsonData) as Hashtable;
            if (jsonObject == null)
                return;
            Hashtable collectionItemsContainer = jsonObject["data"] as Hashtable;
            
            if(collectionItemsContainer == null)
                return;

            // The two arrays are read independently. Without "singleItems" the composites still
            // load, but without "compositeItems" the method returns after the singles are loaded
            // and sorted.
            ArrayList arrayOfSingleItems = collectionItemsContainer.Get<ArrayList>("singleItems");
            if (arrayOfSingleItems != null)
            {
                foreach (var obj in arrayOfSingleItems)
                {
                    CollectionItemDescription description = new CollectionItemDescription();
                    // Each element must be a Hashtable, because the cast throws on any other JSON
                    // value.
                    description.SetHashtable((Hashtable)obj);
                    SingleItemsAllList.Add(description);
                }
                SortSingleItems();
            }
            
            ArrayList arrayOfCompositeItems = collectionItemsContainer.Get<ArrayList>("compositeItems");
            if (arrayOfCompositeItems == null)
            {
                return;
            }

            foreach (var obj in arrayOfCompositeItems)
            {
                CollectionCompositeItemDescription description = new CollectionCompositeItemDescription();
                description.SetHashtable((Hashtable)obj);
                CompositeItemsAllList.Add(description);
            }

            SortCompositeItems();
        }

        /// <summary>
        /// Both game state tables must exist before the first Instance access, since their "data"
        /// entries are read directly. Each loop appends without clearing, so a second call on the
        /// same instance duplicates the used entries. The foreach casts every element to Hashtable,
        /// so a non-object entry throws.
        /// </summary>
        public void Load()
        {
            Hashtable containerUsedSingleItems = Game.State.current.UsedSingleItemsCollections;
            ArrayList arrayUsedSingleItems = containerUsedSingleItems["data"] as ArrayList;
            if (arrayUsedSingleItems != null)
            {
                foreach (Hashtable item in arrayUsedSingleItems)
                {
                    CollectionItemDescription description = new CollectionItemDescription();
                    description.SetHashtable(item);
                    SingleItemsUsedList.Add(description);
                }
            }
            
            Hashtable containerUsedCompositeItems= Game.State.current.UsedCompositeItemsCollections;
            ArrayList arrayUsedCompositeItems = containerUsedCompositeItems["data"] as ArrayList;
            if (arrayUsedCompositeItems != null)
            {
                foreach (Hashtable item in arrayUsedCompositeItems)
                {
                    CollectionCompositeItemDescription description = new CollectionCompositeItemDescription();
                    description.SetHashtable(item);
                    CompositeItemsUsedList.Add(description);
                }
            }
            LoadInGame();
        }
        
        /// <summary>
        /// Sorts in place by SortId. List.Sort is not stable, so entries with equal SortId may end
        /// up in any order.
        /// </summary>
        public void SortSingleItems()
        {
            SingleItemsAllList.Sort(delegate(CollectionItemDescription x, CollectionItemDescription y)
            {
                return x.SortId.CompareTo(y.SortId);
            });
        }
        
        public void SortCompositeItems()
        {
            CompositeItemsAllList.Sort(delegate(CollectionCompositeItemDescription x, CollectionCompositeItemDescription y)
            {
                return x.SortId.CompareTo(y.SortId);
            });
        }


        /// <summary>
        /// Returns the first single item with this Id, or null; duplicate Ids after the first are
        /// never returned.
        /// </summary>
        public CollectionItemDescription GetSingleItemById(string id)
        {
            foreach (var collection in SingleItemsAllList)
            {
                if (collection.Id == id)
                {
                    return collection;
                }
            }

            return null;
        }
        /// <summary>
        /// Searches the composite list but returns the entry typed as CollectionItemDescription;
        /// returns null when no Id matches.
        /// </summary>
        public CollectionItemDescription GetCompositeItemById(string id)
        {
            foreach (var collection in CompositeItemsAllList)
            {
                if (collection.Id == id)
                {
                    return collection;
                }
            }

            return null;
        }

        /// <summary>
        /// Ids in current list order, which after parsing is SortId order.
        /// </summary>
        public List<string> GetSingleItemsNames()
        {
            List<string> collections = new List<string>();
            foreach (var collectionItem in SingleItemsAllList)
            {
                collections.Add(collectionItem.Id);
            }
            return collections;
        }
        
        public List<string> GetCompositeItemsNames()
        {
            List<string> collections = new List<string>();
            foreach (var collectionItem in CompositeItemsAllList)
            {
                collections.Add(collectionItem.Id);
            }
            return collections;
        }
        
        /// <summary>
        /// Each kind is saved on its own: a used list set to null leaves its state entry unchanged,
        /// while the other kind is still written. Each write reuses the state's existing Hashtable,
        /// replaces its "data" entry and assigns the table back.
        /// </summary>
        public void SaveUsed()
        {
            Hashtable containerUsedSingleItems = Game.State.current.UsedSingleItemsCollections;
            ArrayList arrayUsedSingleItems = new ArrayList();
            if (SingleItemsUsedList != null)
            {
                foreach (CollectionItemDescription collection in SingleItemsUsedList)
                {
                    Hashtable item = collection.ToHashtable();
                    arrayUsedSingleItems.Add(item);
                }
                containerUsedSingleItems["data"] = arrayUsedSingleItems;
                Game.State.current.UsedSingleItemsCollections = containerUsedSingleItems;
            }
            
            Hashtable containerUsedCompositeItems = Game.State.current.UsedCompositeItemsCollections;
            ArrayList arrayUsedCompositeItems = new ArrayList();
            if (CompositeItemsUsedList != null)
            {
                foreach (CollectionCompositeItemDescription collection in CompositeItemsUsedList)
                {
                    Hashtable item = collection.ToHashtable();
                    arrayUsedCompositeItems.Add(item);
                }
                containerUsedCompositeItems["data"] = arrayUsedCompositeItems;
                Game.State.current.UsedCompositeItemsCollections = containerUsedCompositeItems;
            }
        }
    }
}
