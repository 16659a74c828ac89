using UnityEngine;

// One leaderboard entry (score in meters)
public class Score
{
	public string playerId;
	public string alias;
	public long score;
	public int rank;
	public LeaderboardPlayerScopes scope;
}
