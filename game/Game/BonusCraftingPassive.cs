/*
 * Adapts the integer-keyed crafting queue to PassiveBonusType values: each typed wrapper casts the
 * enum to int and calls the base method. Queue data is stored under prefs keys ending in
 * "_passive", and each finished item is credited by adding to gameState.passiveBonuses for its
 * type.
 */
using UnityEngine;

namespace Game {
    public class BonusCraftingPassive : BonusesCrafting {
        public BonusCraftingPassive(GameState gameState, Prefs.Data prefs, int instanceId)
            : base(gameState, prefs, instanceId, "_passive") {

        }

        public void Cancel(PassiveBonusType bonusType) {
            Cancel((int)bonusType);
        }

        public bool IsMaxCarafting(PassiveBonusType type) {
            return IsMaxCrafting((int)type);
        }

        public bool IsCrafting(PassiveBonusType type) {
            return IsCrafting((int)type);
        }

        public void Add(PassiveBonusType bonusType, int craftTime) {
            Add((int)bonusType, craftTime);
        }

        public override void AddCount(int type, int count) {
            gameState.passiveBonuses[(PassiveBonusType)type] += count;
        }
    }
}
