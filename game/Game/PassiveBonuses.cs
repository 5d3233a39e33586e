/*
 * Keeps passive bonus levels for one game state, persisted in the prefs Hashtable under
 * "bonuses-passive" and mirrored in a typed dictionary that serves reads. The constructor loads
 * that table or creates it. Writes through the indexer update both copies and set prefs.dirty so
 * the change gets saved. The class also owns the crafting-bonus instances and forwards Update to
 * each of them.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Game
{

	public class PassiveBonuses : IEnumerable
	{
		const int MAX_LEVEL = 3;
		const int CRAFTING_INSTANCE_COUNT = 1;

		Dictionary<PassiveBonusType, int> bonuses;
		Hashtable bonusesData;

		public BonusCraftingPassive[] craftings = new BonusCraftingPassive[CRAFTING_INSTANCE_COUNT];

		Prefs.Data prefs;

		public PassiveBonuses(GameState gameState, Prefs.Data prefs)
		{
			this.prefs = prefs;

			bonusesData = prefs.Get<Hashtable>("bonuses-passive", null);

			if (bonusesData == null)
			{
				bonusesData = new Hashtable();

				prefs.Set("bonuses-passive", bonusesData);
			}

			bonuses = new Dictionary<PassiveBonusType, int>(bonusesData.Count);

			foreach (DictionaryEntry entry in bonusesData)
			{
				// Stored keys and values must be boxed ints, because any other boxed type makes
				// these unboxing casts throw.
				PassiveBonusType key = (PassiveBonusType) (int) entry.Key;
				int value = (int) entry.Value;

				bonuses[key] = value;
			}

			for (int i = 0; i < CRAFTING_INSTANCE_COUNT; i++)
			{
				craftings[i] = new BonusCraftingPassive(gameState, prefs, i);
			}
		}

		public int this[PassiveBonusType bonusType]
		{
			get
			{
				int value = 0;

				bonuses.TryGetValue(bonusType, out value);

				return value;
			}
			set
			{
				// Levels are clamped to 0..3, so setting 5 stores 3 and setting -1 stores 0.
				value = Mathf.Clamp(value, 0, MAX_LEVEL);

				bonuses[bonusType] = value;
				bonusesData[(int) bonusType] = value;

				prefs.dirty = true;
			}
		}

		public void Update()
		{
			foreach (BonusCraftingPassive crafting in craftings)
			{
				crafting.Update();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return bonuses.GetEnumerator();
		}
	}

}
