/*
 * Spawns a copy of ItemPrefab under ScrollContent and returns it, throwing if either reference is
 * unset.
 */
namespace Game.Windows.UnityGui
{
	using System;
	using UnityEngine;

	public class WindowUnityUI : MonoBehaviour
	{
		[Tooltip("Префаб создаваемого элемента.")]
		public GameObject ItemPrefab;

		[Tooltip("Родительский объект, куда стоит поместить созданный элемент.")]
		public GameObject ScrollContent;

		public GameObject CreateItem()
		{
			if (this.ItemPrefab == null || this.ScrollContent == null)
			{
				throw new NullReferenceException("Одно из полей - элемента или родительского объект равно null.");
			}
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.ItemPrefab);
			// Passing false keeps the prefab's local position, rotation and scale relative to the
			// new parent rather than its world placement.
			gameObject.transform.transform.SetParent(this.ScrollContent.transform, false);
			return gameObject;
		}
	}
}
