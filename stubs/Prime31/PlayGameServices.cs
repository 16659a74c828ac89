// Stand-in for Prime31's Google Play game services plug-in (PlayGameServices): there is no Google account here, so
// authenticate signs a local player in. The scores submitted (each leaderboard keeps the player's best) and the
// achievements reported are kept in memory and loaded back; showing a leaderboard or the achievements writes a line
// to the console. Its answers come as GPGManager's events on a later frame, never inside the call.
using UnityEngine;
using System.Collections.Generic;

public static class PlayGameServices
{
	const string PLAYER_ID = "local_player";
	const string PLAYER_NAME = "Player";

	static bool _signedIn;
	static Dictionary<string, long> _scores = new Dictionary<string, long>();
	static Dictionary<string, float> _achievements = new Dictionary<string, float>();

	public static void authenticate()
	{
		GPGManager.Queue(() => { _signedIn = true; GPGManager.RaiseAuthenticationSucceeded(PLAYER_ID); });
	}

	public static bool isSignedIn()
	{
		return _signedIn;
	}

	public static void signOut()
	{
		_signedIn = false;
	}

	public static void submitScore(string leaderboardId, long score)
	{
		if (!_signedIn) return;
		long best;
		if (!_scores.TryGetValue(leaderboardId, out best) || score > best) _scores[leaderboardId] = score;
	}

	// The signed-in player's own score on the leaderboard (none before a first submit)
	public static void loadPlayerScore(string leaderboardId)
	{
		LoadScores(leaderboardId);
	}

	// The leaderboard's scores, best first; the local player is the only player here, and their own only friend
	public static void loadScores(string leaderboardId, bool friendsOnly)
	{
		LoadScores(leaderboardId);
	}

	public static void showLeaderboard(string leaderboardId)
	{
		long best;
		Debug.Log("PlayGameServices: leaderboard " + leaderboardId + ": " + (_scores.TryGetValue(leaderboardId, out best) ? PLAYER_NAME + " " + best : "no scores"));
	}

	public static void reportAchievement(string achievementId, float percentage)
	{
		if (!_signedIn) return;
		float reported;
		if (!_achievements.TryGetValue(achievementId, out reported) || percentage > reported) _achievements[achievementId] = percentage;
	}

	public static void showAchievements()
	{
		string text = "PlayGameServices: achievements:";
		foreach (KeyValuePair<string, float> achievement in _achievements) text += " " + achievement.Key + " " + achievement.Value + "%";
		Debug.Log(text);
	}

	static void LoadScores(string leaderboardId)
	{
		if (!_signedIn)
		{
			GPGManager.Queue(() => GPGManager.RaiseLoadScoresFailed("not signed in"));
			return;
		}
		List<GPGScore> scores = new List<GPGScore>();
		long best;
		if (_scores.TryGetValue(leaderboardId, out best)) scores.Add(new GPGScore { playerId = PLAYER_ID, displayName = PLAYER_NAME, rank = 1, value = best });
		GPGManager.Queue(() => GPGManager.RaiseLoadScoresSucceeded(scores));
	}
}
