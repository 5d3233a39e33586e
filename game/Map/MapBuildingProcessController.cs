/*
 * Tracks the building being bought and charges its price when the building process completes.
 * Callers raise the three lifecycle events through the Building* methods. The constructor
 * subscribes the purchasing handlers to Canceled and Completed, so raising those either clears the
 * pending purchase or charges it. Started has no handler of its own, so
 * BuildingPurchasingProcessStarted must be called directly to mark a purchase as pending.
 */
using System;
using UnityEngine;

namespace Map
{
    public class MapBuildingProcessController
    {
        private Map m_Map;
        /// <summary>
        /// Pending purchase; it is non-null only between BuildingPurchasingProcessStarted and the
        /// next cancel or completion.
        /// </summary>
        private MapObject m_BuildingToPurchase;

        public event Action<MapObject> OnBuildingProcessStarted;
        public event Action<MapObject> OnBuildingProcessCanceled;
        public event Action<MapObject> OnBuildingProcessCompleted;

        public MapBuildingProcessController(Map map)
        {
            m_Map = map;

            Init();
        }

        void Init()
        {
            MakeSubscriptions();
        }

        void MakeSubscriptions()
        {
            OnBuildingProcessCanceled += BuildingPurchasingProcessCanceled;
            OnBuildingProcessCompleted += BuildingPurchasingProcessCompleted;
        }
	
        public void BuildingProcessStarted(MapObject mo)
        {
            if (OnBuildingProcessStarted != null)
                OnBuildingProcessStarted(mo);
        }

        public void BuildingProcessCanceled(MapObject mo)
        {
            if (OnBuildingProcessCanceled != null)
                OnBuildingProcessCanceled(mo);
        }

        public void BuildingProcessCompleted(MapObject mo)
        {
            if (OnBuildingProcessCompleted != null)
                OnBuildingProcessCompleted(mo);
        }

        public void BuildingPurchasingProcessStarted(MapObject mo)
        {
            m_BuildingToPurchase = mo;
        }

        public void BuildingPurchasingProcessCanceled(MapObject mo)
        {
            m_BuildingToPurchase = null;
        }

        /// <summary>
        /// Charges nothing unless a purchase is pending. The price comes from the completed
        /// object's first level, indexed by its current building count minus one, clamped at zero:
        /// a count of 3 uses index 2, and a count of 0 or 1 uses index 0. A positive cost is taken
        /// from game currency when the level's currency type is Game, and from premium currency
        /// otherwise.
        /// </summary>
        public void BuildingPurchasingProcessCompleted(MapObject mo)
        {
            if (m_BuildingToPurchase != null)
            {
                MapObjectLevel level = mo.GetFirstLevel();
                int count = m_Map.MapObjectsController.GetBuildingCount(mo.identifier);
                int cost = level.cost.GetCoinsCost(Mathf.Max(0, count - 1));
                if (cost > 0)
                {
                    if (level.cost.Currency.Type == Game.Currency.CurrencyType.Game)
                    {
                        Game.State.current.GameCurrency -= cost;
                    }
                    else
                    {
                        Game.State.current.PremiumCurrency -= cost;
                    }
                }

                m_BuildingToPurchase = null;
            }
        }
    }
}
