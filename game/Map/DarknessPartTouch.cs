/*
 * Relays input from a darkness part's collider. Press, drag and scroll go to the map pan/zoom
 * controller. Clicks reach the owning DarknessPart only while the static CanActivate gate is open.
 */
using UnityEngine;

namespace Map
{
    public class DarknessPartTouch : MonoBehaviour
    {
        /// <summary>
        /// Поле, определяющее может ли в данный момент игрок взаимодействовать с мапой.
        /// </summary>
        public static bool CanActivate = true;

        private DarknessPart _target = null;
		private DarknessPart target
        {
            get {
                // Looks on this object first, then on its parents, and caches the part it finds.
                if (_target == null)
                {
                    _target = GetComponent<DarknessPart>();
                    if (_target == null)
                        _target = transform.GetComponentInParent<DarknessPart>();
                }
                return _target;
            }
        }

        public void OnPress(bool down)
        {
            Map.Instance.mapPanZoom.OnPress(down);
        }

        public void OnClick()
        {
            if (CanActivate)
                target.OnTouch();
        }

        public void OnDrag()
        {
            Map.Instance.mapPanZoom.OnDrag();
        }

        public void OnScroll(float delta)
        {
            Map.Instance.mapPanZoom.OnScroll(delta);
        }
    }
}
