/*
 * Applies the same darken and lighten treatment as a road connector to every sprite in the sprites
 * array. Darken sets them to half grey and disables their polygon colliders, and Lighten restores
 * white and re-enables them. The temporary variants animate only the grey level over
 * m_AnimationTime, one tween per sprite, and leave the colliders unchanged.
 */
using UnityEngine;

namespace Map
{
	public class MapObjectSharedLevels : MonoBehaviour
	{
		public int[] levels;
		public tk2dBaseSprite[] sprites;
		public tk2dBaseSprite[] shadows;
		public ParticleSystem[] particles;
		public bool disabeIfNoConnected;

		const float m_AnimationTime = 0.70f;

		public void Darken()
		{
			// Null entries in a sprite's collider list are skipped.
			foreach (var sprite in sprites)
			{
				sprite.color = new Color(0.5f, 0.5f, 0.5f);
				foreach (var collider in sprite.polygonCollider2D)
				{
					if (collider != null)
						collider.enabled = false;
				}
			}
		}
		public void DarkenFromTemporaryLighten()
		{
			float newValue = 0.5f;
			foreach (var sprite in sprites)
			{
				Tween.Value(m_AnimationTime, 0).To(newValue).OnUpdate((val) => { sprite.color = new Color(val, val, val); }).Start();
			}
		}
		public void Lighten()
		{
			foreach (var sprite in sprites)
			{
				sprite.color = new Color(1,1,1);
				foreach (var collider in sprite.polygonCollider2D)
				{
					if (collider != null)
						collider.enabled = true;
				}
			}
		}
		public void TemporaryLighten(float colorComponentValue = 1f)
		{
			foreach (var sprite in sprites)
			{
				Tween.Value(m_AnimationTime, 0).To(colorComponentValue).OnUpdate((val) => { sprite.color = new Color(val, val, val); }).Start();
			}
		}
	}
}
