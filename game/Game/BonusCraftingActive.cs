/*
 * Lets callers use BonusType values with the int-keyed BonusesCrafting base by casting, and adds
 * crafted results to gameState.bonuses.
 */
namespace Game
{
	public class BonusCraftingActive : BonusesCrafting
	{
		public BonusCraftingActive(GameState gameState, Prefs.Data prefs, int instanceId) : base(gameState, prefs, instanceId, string.Empty)
		{
		}

		public void Cancel(BonusType bonusType)
		{
			base.Cancel((int)bonusType);
		}

		public bool IsMaxCarafting(BonusType type)
		{
			return base.IsMaxCrafting((int)type);
		}

		public bool IsCrafting(BonusType type)
		{
			return base.IsCrafting((int)type);
		}

		public void Add(BonusType bonusType, int craftTime)
		{
			base.Add((int)bonusType, craftTime);
		}

		/// <summary>
		/// Adds count to the stored amount for that type, e.g. 2 stored plus 3 gives 5.
		/// </summary>
		public override void AddCount(int type, int count)
		{
			gameState.bonuses[(BonusType)type] = gameState.bonuses[(BonusType)type] + count;
		}
	}
}
