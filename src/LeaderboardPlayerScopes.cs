/*
 * Leaderboard player scope: Friends or Global, with Friends as the zero default.
 */
using UnityEngine;

public enum LeaderboardPlayerScopes
{
	Friends,
	Global
}
