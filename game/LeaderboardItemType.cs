/// <summary>
/// Leaderboard entry kinds, with Prestige at zero and Friends at one.
/// </summary>
public enum LeaderboardItemType
{
	Prestige,
	Friends
}
