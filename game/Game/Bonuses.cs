/*
 * Holds the player's bonus counts by BonusType and owns the active crafting queues. Counts are
 * loaded from the "bonuses" prefs Hashtable, which is created and stored empty if absent, and
 * copied into a typed dictionary. The indexer reads from that dictionary and writes through to
 * both the dictionary and the prefs table, marking prefs dirty so the change is persisted. Update
 * forwards to each crafting queue in turn.
 */
using System.Collections.Generic;
using System.Collections;

namespace Game {

    public class Bonuses : IEnumerable {
        private const int CRAFTING_INSTANCE_COUNT = 2;
        private Dictionary<BonusType, int> bonuses;
        private Hashtable bonusesData;
        private Prefs.Data prefs;
        /// <summary>
        /// Instance ids 0 and 1 are passed to the queues, so each one reads and writes its own
        /// prefs keys.
        /// </summary>
        public BonusCraftingActive[] craftings = new BonusCraftingActive[CRAFTING_INSTANCE_COUNT];

        public Bonuses(GameState gameState, Prefs.Data prefs) {
            this.prefs = prefs;
            this.bonusesData = prefs.Get<Hashtable>("bonuses", null);
            if (this.bonusesData == null) {
                this.bonusesData = new Hashtable();
                prefs.Set("bonuses", this.bonusesData);
            }
            bonuses = new Dictionary<BonusType, int>(this.bonusesData.Count);
            foreach (DictionaryEntry entry in this.bonusesData) {
                // Prefs keys are unboxed to int before the enum cast, so a key stored as any other
                // boxed type throws here.
                var type = (BonusType)(int)entry.Key;
                bonuses[type] = (int)entry.Value;
            }

            for (int i = 0; i < CRAFTING_INSTANCE_COUNT; i++) {
                craftings[i] = new BonusCraftingActive(gameState, prefs, i);
            }
        }

        public int this[BonusType bonusType]
        {
            get {
                int value = 0;
                // A type never set reads as 0, because TryGetValue leaves value at its default
                // when the key is missing.
                bonuses.TryGetValue(bonusType, out value);
                return value;
            }
            set {
                this.bonuses[bonusType] = value;
                // The prefs table is keyed by the int value, matching the unboxing done in the
                // constructor.
                this.bonusesData[(int)bonusType] = value;
                prefs.dirty = true;
            }
        }

        public void Update() {
            for (int i = 0, icount = craftings.Length; i < icount; i++) {
                craftings[i].Update();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return bonuses.GetEnumerator();
        }
    }
}
