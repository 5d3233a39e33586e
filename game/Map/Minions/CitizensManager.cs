/*
 * Keeps the number of spawned citizens at a cap derived from the house count. It spawns one per
 * frame from the prefab list in round-robin order, starting at a random index. Disabling destroys
 * them all, and enabling asks SpecialCitizensController to refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Map.Minions
{
	public class CitizensManager : MonoBehaviour
	{
		public Citizen[] availableCitizens; // used in the inspector

		private int maxCitizensCount;
		public int HouseCount
		{
			set
			{
				// The cap uses integer math when the property is set, so 7 houses at 50 percent
				// give 3. Changing fillingPercent later has no effect until HouseCount is set
				// again.
				maxCitizensCount = value * fillingPercent / 100;
			}
		}

		public int fillingPercent = 100; // used in the inspector

		private List<Citizen> citizens = new List<Citizen>();
		private int spawnIndex;

		void Awake()
		{
			// availableCitizens must not be empty, because the index is used directly and taken
			// modulo its length.
			spawnIndex = UnityEngine.Random.Range(0, availableCitizens.Length);	
		}

		void Update()
		{
			if (citizens.Count < maxCitizensCount)
			{
				SpawnCitizen();
			}
		}

		private void SpawnCitizen()
		{
			Citizen spawnedCitizen = availableCitizens[spawnIndex];
			var instance = GameObject.Instantiate(spawnedCitizen);
			instance.transform.SetParent(Singleton<Game.Main>.Instance.map.transform);
			citizens.Add(instance);
			spawnIndex = (spawnIndex+1)%availableCitizens.Length;
		}

		void OnDisable()
		{
			foreach (var citizen in citizens)
			{
				if (citizen.gameObject != null)
				{
					GameObject.Destroy(citizen.gameObject);
				}
			}
			citizens.Clear();
		} 

		private void OnEnable()
		{
			Singleton<SpecialCitizensController>.Instance.RefreshCitizens();
		}
	}
}
