using Game;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Map.Buildings
{
    /// <summary>
    /// Behaviour base for buildings, attached next to a MapObject. It owns at most one HUD informer
    /// (bubble) at a time, and every lifecycle hook here shows or hides that informer.
    /// </summary>
    public class Base : MonoBehaviour
    {
        /// <summary>
        /// Украшение должно иметь ссылку на свой класс MapObject,
        /// потому что взаимодействовать с верхним будут внешние
        /// скрипты, например, различные менеджеры. В верхний,
        /// который унаследован от MonoBehaviour их не добавить.
        /// </summary>
        [NonSerialized]
        public MapObject mapObject;

        protected global::Map.MapObjectHUD.Base informer;

        private void Awake()
        {
            // Requires a MapObject on the same GameObject. Without it every informer call below
            // throws, since they all go through mapObject.
            mapObject = GetComponent<MapObject>();
        }

        protected virtual void Start()
        {
            ShowInformer();
        }

        /// <summary> Called from MapObject when we attempt to upgrade </summary>
        public virtual void OnLevelUp()
        {
            ShowInformer();
        }

        /// <summary> Called from MapObject when it gets focused by MapEngine. Allows for building prevention from selecting.</summary>
        public virtual bool OnSelect()
        {
            HideInformer();
            return true;
        }

        /// <summary> Called from MapObject when it loses it's select status </summary>
        public virtual void OnUnselect()
        {
            ShowInformer();
            // Snaps the dragged building back onto the grid: the local position is converted to a
            // cell and truncated to whole ints before being applied.
            Vector2 pos = mapObject.map.World2CellPosition(mapObject.transform.localPosition.x, mapObject.transform.localPosition.y);
            mapObject.SetPosition((int)pos.x, (int)pos.y, false, false);
        }

        /// <summary> Called once when we build a new object </summary>
        public virtual void OnBuild()
        {
        }

        /// <summary> Called when we attempt to upgrade </summary>
        public virtual void OnUpgradeStart()
        {
            HideInformer();
        }

        public virtual void OnUpgrade()
        {
            ShowInformer();
        }

        public virtual void OnUpgradeCancel()
        {
            ShowInformer();
        }

        public virtual void OnDrag(int x, int y)
        {
        }

        public virtual void OnPick()
        {
        }

        public virtual void OnPlace()
        {
        }

        public virtual void OnDrop()
        {
        }

        public virtual void OnStopWork()
        {
        }

        public virtual void OnStartWork()
        {
        }

        public virtual void OnRemove()
        {
        }

        public virtual void HideInformer()
        {
            if (informer != null)
            {
                // Before the upgrade or restore bubble is removed, the current level is remembered
                // under the object's unique identifier. The map is static, so it is shared by
                // every building.
                if (informer.name == "InformerUpgrade" || informer.name == "InformerRestore")
                {
                    Base.buildingsInformers[mapObject.UniqueIdentifier] = mapObject.currentLevel.level;
                }

                mapObject.RemoveHUD(informer.name);
                informer = null;
            }
        }

        public virtual void ShowInformer()
        {
            // Despite the name, this is true when the object sits in a location that is closed for
            // the current location id.
            bool isInActiveLoaction = mapObject.IsInClosedLocation(mapObject.map.LocationsManager.CurrentLocationId);
            if (mapObject.newCreated || mapObject.broken || !mapObject.upgradeable
                || State.current.isAlien || Tutorial.IsTutorialActive() || isInActiveLoaction)
            {
                return;
            }

            // The base version only clears the bubble. Subclasses call it first and then create
            // their own HUD, so any previous bubble is removed before a new one appears.
            HideInformer();
        }

        public virtual void OnInformerClicked()
        {
        }

        private static Dictionary<string, int> buildingsInformers = new Dictionary<string, int>();
    }
}
