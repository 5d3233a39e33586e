/*
 * Routes press, drag and scroll input to the owning MapObject's move handler and clicks to its
 * select handler. The target is looked up in Start on this object or its parents, and the static
 * CanActivate flag blocks all of this input at once.
 */
using UnityEngine;

namespace Map
{
	public class MapObjectTouch : MonoBehaviour
	{
		public static bool CanActivate = true;
		private MapObject _target;

		private void Start()
		{
			if (_target == null)
			{
				_target = GetComponent<MapObject>();

				if (_target == null)
				{
					_target = transform.GetComponentInParent<MapObject>();
				}
			}
		}

		private MapObject target
		{
			get 
			{
				return _target;
			}
		}

		public void OnPress(bool down)
		{
			if (CanActivate)
				target.move.OnPress(down);
		}

		public void OnClick()
		{
			if (CanActivate)
				target.select.OnClick();
		}

		public void OnDrag(Vector2 delta)
		{
			if (CanActivate)
				target.move.OnDrag(delta);
		}

		public void OnScroll(float delta)
		{
			if (CanActivate)
				target.move.OnScroll(delta);
		}
	}
}
