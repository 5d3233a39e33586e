/*
 * Forwards clicks to a GoddessTalk on this object or its parents, found on the first click and
 * cached; input is gated by MapObjectTouch.CanActivate.
 */
using UnityEngine;
using Map.Minions;

namespace Map
{
	public class MapObjectTalkTouch : MonoBehaviour
	{
		public static bool CanActivate = true;
		private GoddessTalk _target;

		private GoddessTalk target
		{
			get
			{
				if (_target == null)
				{
					_target = GetComponent<GoddessTalk>();

					if (_target == null)
					{
						_target = transform.GetComponentInParent<GoddessTalk>();
					}
				}

				return _target;
			}
		}

		public void OnClick()
		{
			if (MapObjectTouch.CanActivate)
				target.OnClick();
		}
	}
}
