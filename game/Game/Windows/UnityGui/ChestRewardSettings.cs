/*
 * Chest reward types: reward names, animation triggers keyed by prize count, a single reward
 * entry, how its amount is shown, and window phases.
 */
namespace Game.Windows.UnityGui
{
	[System.Serializable]
	public enum RewardName
	{
		Bonus_001,
		Bonus_002,
		Bonus_003,
		Bonus_sladge,
		coin,
		dust,
		heart,
		heart_infinite,
		BuildingScroll,
		Presige,
		DailyBonusScroll
	}

	public enum AnimTrigger
	{
		/// <summary>
		/// Each value equals the prize count in its name, so a count of 1, 3 or 5 casts straight to
		/// its trigger; zero has no member.
		/// </summary>
		openChest_prizes_5 = 5,
		openChest_prizes_3 = 3,
		openChest_prizes_1 = 1
	}

	public struct Reward
	{
		public RewardName rewardName;
		public int m_quantity;
		public int OrderPlace;

		public TypeAmount type;
		/// <summary>
		/// Null in a new Reward until assigned.
		/// </summary>
		public System.Action OnComplete;
	}

	public enum TypeAmount
	{
		OneValue,
		LocalizeAmount
	}

	public enum SettingWindowStates
	{
		BeforeAction,
		AfterAction
	}
}
