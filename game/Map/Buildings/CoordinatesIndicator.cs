/*
 * Keeps a text label showing the building's grid cell. While dragging it shows the cell passed to
 * OnDrag, and on pick, place and drop it reads the map object's stored x and y.
 */
using UnityEngine;

namespace Map.Buildings
{
    public class CoordinatesIndicator : Base
    {
        [SerializeField]
        protected tk2dTextMesh m_CoordinatesText;

        public override void OnDrag(int x, int y)
        {
            m_CoordinatesText.text = string.Format("{0},{1}", x, y);
        }

        public override void OnPick()
        {
            m_CoordinatesText.text = TakeCoordinatesFromMapObject();
        }

        public override void OnPlace()
        {
            m_CoordinatesText.text = TakeCoordinatesFromMapObject();
        }

        public override void OnDrop()
        {
            m_CoordinatesText.text = TakeCoordinatesFromMapObject();
        }

        /// <summary>
        /// Formats as "x,y", so cell 12, 7 gives "12,7".
        /// </summary>
        protected virtual string TakeCoordinatesFromMapObject()
        {
            return string.Format("{0},{1}", mapObject.x, mapObject.y);
        }
    }
}
