using UnityEngine;

/// <summary>
///  One leaderboard entry: a player's score (meters), rank, and whether it came with the friends' or the global scores
/// </summary>
public class Score
{
	public string playerId;
	public string alias;
	public long score;
	public int rank;
	public LeaderboardPlayerScopes scope;
}
