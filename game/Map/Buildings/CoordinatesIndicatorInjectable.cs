/*
 * Coordinate label whose map object can be replaced through InjectMapObject, with informer showing
 * and hiding turned into no-ops.
 */
using UnityEngine;

namespace Map.Buildings
{
    public class CoordinatesIndicatorInjectable : CoordinatesIndicator
    {
        /// <summary>
        /// The text is read once here, so injection has to happen before Start.
        /// </summary>
        protected override void Start()
        {
            m_CoordinatesText.text = TakeCoordinatesFromMapObject();
        }

        public void InjectMapObject(MapObject building)
        {
            mapObject = building;
        }

        public override void HideInformer()
        {
        }

        public override void ShowInformer()
        {
        }
    }
}
