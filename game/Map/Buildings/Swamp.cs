/*
 * Starts or stops every fog particle system; ShowFog turns prewarm on first, so the fog appears
 * already spread rather than building up.
 */
using UnityEngine;
using Map.Buildings;
using Map;
using Game;

namespace Map.Buildings
{
	public class Swamp : MonoBehaviour
	{
		public ParticleSystem[] m_Fogs;
        

		public void ShowFog()
		{
			foreach (var fog in m_Fogs)
			{
				var main = fog.main;
				main.prewarm = true;
				fog.Play();
			}
		}

		public void HideFog()
		{
			foreach (var fog in m_Fogs)
			{
				var main = fog.main;
				main.prewarm = false;
				fog.Stop();
			}
		}
	}
}
