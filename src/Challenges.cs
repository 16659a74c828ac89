/*
 * Keeps every challenge, the three active slots and their progress, saved as JSON in PlayerPrefs.
 * At the start of a game, StartNewChallenges refills the slots and lets each new challenge's
 * strategy set its start value. During play, UpdateChallenges asks each strategy for the current
 * value and completes the challenge once the gain reaches valueNeeded. Strategies are found by
 * challenge id and cached, and Load and Reset replace the singleton.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Challenges
{
	private const string _key = "Challenges";
	private const string _progressTotal = "CHALLENGE_PROGRESS_TOTAL";	// {0} left
	private const string _progressGame = "CHALLENGE_PROGRESS_GAME";		// {0} left, best {1}
	private static Challenges _instance;

	public List<Challenge> challenges = new List<Challenge>();
	public string[] activeChallenges = new string[3];	// challenge ids in the three slots
	/// <summary>
	/// Strategies are cached per challenge id and created on first use by GetStrategy.
	/// </summary>
	private Dictionary<string, IChallengeStrategy> _strategies = new Dictionary<string, IChallengeStrategy>();

	public Challenges()
	{
		// Drawn in this order; once all are done, the repeatable ones come back
		AddChallenge("Clams1", 250, 1, _progressTotal, true, "Challenge_Badge_Clams");
		AddChallenge("Clams5", 100, 1, _progressGame, true, "Challenge_Badge_Clams");
		AddChallenge("Escape1", 1, 1, _progressTotal, false, "Challenge_Badge_Escape");
		AddChallenge("Clams4", 20, 1, _progressTotal, true, "Challenge_Badge_Clams");
		AddChallenge("Clams3", 300, 2, _progressGame, true, "Challenge_Badge_Distance");
		AddChallenge("Fish1", 15, 2, _progressGame, true, "Challenge_Badge_Fish");
		AddChallenge("Shopper1", 1000, 2, _progressTotal, true, "Challenge_Badge_Shopper");
		AddChallenge("Clams7", 10, 2, _progressGame, true, "Challenge_Badge_Clams");
		AddChallenge("Clams2", 2500, 2, _progressTotal, true, "Challenge_Badge_Clams");
		AddChallenge("Asteroids2", 50, 2, _progressTotal, true, "Challenge_Badge_Asteroids");
		AddChallenge("Clams8", 200, 3, _progressTotal, true, "Challenge_Badge_Clams");
		AddChallenge("Asteroids1", 15, 3, _progressGame, true, "Challenge_Badge_Asteroids");
		AddChallenge("Clams6", 10000, 3, _progressTotal, true, "Challenge_Badge_Clams");
		FillSlots();
	}

	private void AddChallenge(string challengeId, uint valueNeeded, int difficulty, string progress, bool repeat, string badgeElement)
	{
		Challenge challenge = new Challenge();
		challenge.challengeId = challengeId;
		challenge.valueNeeded = valueNeeded;
		challenge.difficulty = difficulty;
		challenge.progress = progress;
		challenge.repeat = repeat;
		challenge.badgeElement = badgeElement;
		challenges.Add(challenge);
	}

	private Challenge GetChallenge(string challengeId)
	{
		foreach (Challenge challenge in challenges)
		{
			if (challenge.challengeId == challengeId)
			{
				return challenge;
			}
		}
		return null;
	}

	// Each challenge id has its strategy class: <id>ChallengeStrategy
	private IChallengeStrategy GetStrategy(Challenge challenge)
	{
		IChallengeStrategy strategy;
		if (!_strategies.TryGetValue(challenge.challengeId, out strategy))
		{
			// An id without a matching class makes Type.GetType return null, and then
			// CreateInstance throws.
			strategy = (IChallengeStrategy)Activator.CreateInstance(Type.GetType(challenge.challengeId + "ChallengeStrategy"));
			_strategies[challenge.challengeId] = strategy;
		}
		return strategy;
	}

	// Empty slots and processed challenges get the next challenge: the first never completed one, else the least completed repeatable one
	private void FillSlots()
	{
		for (int i = 0; i < activeChallenges.Length; i++)
		{
			// A slot keeps its challenge until that challenge is marked processed. A null id finds
			// no challenge, so that slot is refilled.
			Challenge current = GetChallenge(activeChallenges[i]);
			if (current != null && !current.processed)
			{
				continue;
			}
			if (current != null)
			{
				// The challenge is freed before the search, so a repeatable challenge can return
				// to its own slot if it has the lowest count.
				current.active = false;
			}

			Challenge next = null;
			foreach (Challenge challenge in challenges)
			{
				if (challenge.active || (challenge.completeCount > 0 && !challenge.repeat))
				{
					continue;
				}
				// The strict less-than keeps the earlier challenge on ties, so list order decides
				// among equal counts.
				if (next == null || challenge.completeCount < next.completeCount)
				{
					next = challenge;
				}
			}

			// When nothing qualifies, the slot is left empty.
			activeChallenges[i] = null;
			if (next != null)
			{
				next.active = true;
				next.inProgress = false;
				next.completed = false;
				next.messageDone = false;
				next.processed = false;
				next.valueStart = 0;
				next.valueCurrent = 0;
				next.valueRecord = 0;
				activeChallenges[i] = next.challengeId;
			}
		}
	}

	public Challenge GetActiveChallenge(int idx)
	{
		return GetChallenge(activeChallenges[idx]);
	}

	public Challenge GetInProgressChallenge(string challengeId)
	{
		Challenge challenge = GetChallenge(challengeId);
		if (challenge != null && challenge.active && challenge.inProgress)
		{
			return challenge;
		}
		return null;
	}

	// At the start of a game: new challenges take their starting values; those in progress go on
	public void StartNewChallenges()
	{
		FillSlots();
		for (int i = 0; i < activeChallenges.Length; i++)
		{
			Challenge challenge = GetActiveChallenge(i);
			if (challenge != null && !challenge.inProgress)
			{
				GetStrategy(challenge).StartChallenge(challenge);
				// Setting current to start makes progress begin at zero. Challenges already in
				// progress keep their start across games. For example, Asteroids2 starting at a
				// total of 120 completes when the total reaches 170.
				challenge.valueCurrent = challenge.valueStart;
				challenge.startedAtPlayCount = Stats.instance.gamesPlayed;
				challenge.inProgress = true;
			}
		}
	}

	public void UpdateChallenges()
	{
		for (int i = 0; i < activeChallenges.Length; i++)
		{
			Challenge challenge = GetActiveChallenge(i);
			// Completed challenges are skipped, so Complete runs once per activation.
			if (challenge == null || !challenge.inProgress || challenge.completed)
			{
				continue;
			}

			GetStrategy(challenge).UpdateChallenge(challenge);
			// If valueCurrent is below valueStart, the gain counts as 0 instead of wrapping the
			// uint subtraction.
			uint value = challenge.valueCurrent > challenge.valueStart ? challenge.valueCurrent - challenge.valueStart : 0;
			if (value > challenge.valueRecord)
			{
				challenge.valueRecord = value;
			}
			if (value >= challenge.valueNeeded)
			{
				Complete(challenge);
			}
		}
	}

	private void Complete(Challenge challenge)
	{
		challenge.completed = true;
		// completeCount is what FillSlots uses to choose the next challenge and to rule out
		// non-repeatable ones that are already done.
		challenge.completeCount++;
		Stats.instance.challengesCompleted++;
	}

	// Skipped with pearls: counts as completed
	public void ClearChallenge(int idx)
	{
		Challenge challenge = GetActiveChallenge(idx);
		if (challenge != null && !challenge.completed)
		{
			Complete(challenge);
			// Complete doesn't save by itself, so this path saves at once, while UpdateChallenges
			// does not save.
			Save();
		}
	}

	public void Save()
	{
		PlayerPrefs.SetString(_key, JsonWriter.Serialize(this));
		PlayerPrefs.Save();
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey(_key))
		{
			_instance = JsonReader.Deserialize<Challenges>(PlayerPrefs.GetString(_key));
		}
	}

	public void Reset()
	{
		_instance = new Challenges();
		_instance.Save();
	}

	public static Challenges instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Challenges();
			}
			return _instance;
		}
	}
}
