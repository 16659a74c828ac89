/*
 * Connects the game to Google Play game services. The constructor hooks the GPGManager events,
 * Start authenticates unless the settings disable it, and a successful sign-in starts loading the
 * Best_Distance scores. Loading is a chain driven by _scoreLoadState: each success event stores
 * its result and requests the next step, in the order player's score, global scores, friends'
 * scores. Until the chain has stored something, the getters answer 0, null or an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

// Google Play game services: sign-in, scores and achievements
public class ScoresAndAchievementsManager
{
	private static ScoresAndAchievementsManager _instance;

	/// <summary>
	/// Tells HandleLoadScoresSucceeded which step a success event belongs to; one chain and one
	/// _loadingLeaderboard are tracked at a time.
	/// </summary>
	private ScoreLoadStates _scoreLoadState = ScoreLoadStates.None;
	private Leaderboards _loadingLeaderboard;
	private string _localPlayerId = string.Empty;
	private Dictionary<Leaderboards, Score> _playerScores = new Dictionary<Leaderboards, Score>();
	/// <summary>
	/// Keyed by the leaderboard and scope names joined, as in "Best_DistanceGlobal".
	/// </summary>
	private Dictionary<string, List<Score>> _scores = new Dictionary<string, List<Score>>();

	public static ScoresAndAchievementsManager instance
	{
		get
		{
			// The first access creates the instance, and with it the event subscriptions made in
			// the constructor.
			if (_instance == null) _instance = new ScoresAndAchievementsManager();
			return _instance;
		}
	}

	public ScoresAndAchievementsManager()
	{
		GPGManager.authenticationSucceededEvent += HandleAuthenticationSucceeded;
		GPGManager.loadScoresSucceededEvent += HandleLoadScoresSucceeded;
		GPGManager.loadScoresFailedEvent += HandleLoadScoresFailed;
	}

	public void Start()
	{
		Settings.instance.Load();	// FishMain starts the services before the loading page loads the settings
		// Authentication answers later through HandleAuthenticationSucceeded, which starts the
		// score loading.
		if (!Settings.instance.disablePlayServices) PlayGameServices.authenticate();
	}

	public void SignOut()
	{
		PlayGameServices.signOut();
	}

	public void ReportScore(long score, Leaderboards leaderboard)
	{
		PlayGameServices.submitScore(leaderboard.ToString(), score);
		// Reloads the whole chain so the stored ranks include the submitted score.
		LoadScores(leaderboard);
	}

	public void ReportAchievement(Achievements achievement, float percentage)
	{
		PlayGameServices.reportAchievement(achievement.ToString(), percentage);
	}

	public void ShowLeaderboard(Leaderboards leaderboard)
	{
		PlayGameServices.showLeaderboard(leaderboard.ToString());
	}

	public void ShowAchievements()
	{
		PlayGameServices.showAchievements();
	}

	// The loaded scores already carry the players' names
	public void LoadPlayerData(string playerId)
	{
	}

	// The player's 1-based rank in the loaded scores, else their own loaded rank; 0 when unknown
	public int GetRank(Leaderboards leaderboard, LeaderboardPlayerScopes scope)
	{
		Score score = GetScores(leaderboard, scope).Find(s => s.playerId == _localPlayerId);
		// When the player is not in the loaded list, falls back to their own score from the first
		// step; that may be null, which gives 0.
		if (score == null) _playerScores.TryGetValue(leaderboard, out score);
		return score != null ? score.rank : 0;
	}

	public int GetLowestRank(Leaderboards leaderboard, LeaderboardPlayerScopes scope)
	{
		List<Score> scores = GetScores(leaderboard, scope);
		// The lists keep the service's order, so the last entry's rank is taken as the lowest.
		return scores.Count > 0 ? scores[scores.Count - 1].rank : 0;
	}

	public Score GetScore(Leaderboards leaderboard, LeaderboardPlayerScopes scope, int index)
	{
		List<Score> scores = GetScores(leaderboard, scope);
		return index < scores.Count ? scores[index] : null;
	}

	// A friend's score within [min, max] meters, else a global one
	public Score GetScoreInRange(Leaderboards leaderboard, int min, int max)
	{
		// Copied so AddRange leaves the stored friends list untouched. Friends come first, so Find
		// returns a friend in range before any global score: with min 500 and max 800, a friend at
		// 650 is picked over a global 600.
		List<Score> scores = new List<Score>(GetScores(leaderboard, LeaderboardPlayerScopes.Friends));
		scores.AddRange(GetScores(leaderboard, LeaderboardPlayerScopes.Global));
		return scores.Find(s => s.score >= min && s.score <= max);
	}

	private List<Score> GetScores(Leaderboards leaderboard, LeaderboardPlayerScopes scope)
	{
		List<Score> scores;
		// A new empty list is returned when nothing is loaded, so callers never get null.
		return _scores.TryGetValue(leaderboard.ToString() + scope, out scores) ? scores : new List<Score>();
	}

	// One after the other: the player's score, the global scores, the friends' scores
	private void LoadScores(Leaderboards leaderboard)
	{
		_loadingLeaderboard = leaderboard;
		_scoreLoadState = ScoreLoadStates.LocalScore;
		PlayGameServices.loadPlayerScore(leaderboard.ToString());
	}

	private void HandleAuthenticationSucceeded(string playerId)
	{
		_localPlayerId = playerId;
		LoadScores(Leaderboards.Best_Distance);
	}

	private void HandleLoadScoresSucceeded(List<GPGScore> loaded)
	{
		List<Score> scores = new List<Score>();
		foreach (GPGScore s in loaded)
		{
			// In the first step, the player's own score is tagged Global.
			LeaderboardPlayerScopes scope = _scoreLoadState == ScoreLoadStates.FriendsScores ? LeaderboardPlayerScopes.Friends : LeaderboardPlayerScopes.Global;
			scores.Add(new Score { playerId = s.playerId, alias = s.displayName, score = s.value, rank = s.rank, scope = scope });
		}

		switch (_scoreLoadState)
		{
		case ScoreLoadStates.LocalScore:
			// Only the first entry is kept as the player's score.
			_playerScores[_loadingLeaderboard] = scores.Count > 0 ? scores[0] : null;
			_scoreLoadState = ScoreLoadStates.GlobalScores;
			PlayGameServices.loadScores(_loadingLeaderboard.ToString(), false);
			break;
		case ScoreLoadStates.GlobalScores:
			_scores[_loadingLeaderboard.ToString() + LeaderboardPlayerScopes.Global] = scores;
			_scoreLoadState = ScoreLoadStates.FriendsScores;
			PlayGameServices.loadScores(_loadingLeaderboard.ToString(), true);
			break;
		case ScoreLoadStates.FriendsScores:
			_scores[_loadingLeaderboard.ToString() + LeaderboardPlayerScopes.Friends] = scores;
			_scoreLoadState = ScoreLoadStates.Done;
			break;
		}
	}

	private void HandleLoadScoresFailed(string error)
	{
		Debug.Log("ScoresAndAchievementsManager - loading scores failed: " + error);
		// The chain stops here; the next ReportScore or sign-in starts it again from the player's
		// score.
		_scoreLoadState = ScoreLoadStates.Error;
	}

	public bool leaderboardsSupported { get { return true; } }
	public bool achievementsSupported { get { return true; } }
	public ScoreLoadStates scoreLoadState { get { return _scoreLoadState; } }
	public string localPlayerId { get { return _localPlayerId; } }
}
