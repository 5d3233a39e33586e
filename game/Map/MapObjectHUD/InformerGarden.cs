/*
 * Informer that also holds two resource icon renderers, dust and coin.
 */
using UnityEngine;

namespace Map.MapObjectHUD
{
	public class InformerGarden : Informer
	{
		public SpriteRenderer m_ResourceDustIcon;
		public SpriteRenderer m_ResourceCoinIcon;
	}
}
