/// <summary>
/// Leaderboard time windows: Daily, Weekly or AllTime.
/// </summary>
public enum LeaderboardTimeScopes
{
	Daily,
	Weekly,
	AllTime,
}
