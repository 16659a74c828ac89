/*
 * Player statistics (wallet, per-game counters, streaks, lifetime totals, records and progress),
 * all serialized as one JSON string in PlayerPrefs under "Stats", with DateTimeConverter handling
 * the date fields. ResetForNewGame zeroes the per-game and streak fields and rolls the daily
 * record and daily ad count over when the date changes; UpdateRecords and UpdateAverage fold the
 * finished game's distance into the records. Load and Reset replace the shared static instance
 * rather than the object they are called on.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Stats
{
	private const string _key = "Stats";
	/// <summary>
	/// Shared object behind instance; it is created empty on first access and swapped out by Load
	/// and Reset.
	/// </summary>
	private static Stats _instance;

	// Wallet
	public uint coinsBalance;
	public uint coinsSpend;
	public uint pearlsBalance;
	public uint pearlsSpend;

	// This game (zeroed by ResetForNewGame)
	public uint coinsGame;
	public uint distanceGame;
	public uint coinGroupsCollectedGame;
	public uint bouysTouchedGame;
	public uint boostsUsedGame;
	public uint bouysPassedWaterGame;
	public uint bouysPassedAirGame;
	public uint bouysPassedSpaceGame;
	public uint bubbleHopsGame;
	public uint bubbleSpacePopsGame;
	public uint coinsHyperSpaceGame;
	public uint coinsMagnetGame;
	public uint distanceSwimGame;
	public uint distanceFlyGame;
	public uint distanceFloatGame;
	public uint distanceHyperSpaceGame;
	public uint escapesUsedGame;
	public uint jumpsGame;
	public uint nitrosGame;
	public uint pearlsGame;
	public uint powerUpCollectedGame;
	public uint powerUpBoostCollectedGame;
	public uint powerUpCoinsSpaceCollectedGame;
	public uint sharkScaresGame;
	public uint sharkSnapsGame;
	public uint squidsScaredGame;
	public uint touchesGame;
	public uint touchesFlyGame;
	public uint touchesFloatGame;
	public uint turbosGame;
	public uint turtleBellyTouchGame;
	public uint turtleJumpsGame;
	public float swimTimeGame;
	public float flyTimeGame;
	public float floatTimeGame;

	// Best streaks of this game (zeroed by ResetForNewGame)
	public uint bubbleHopsStreakGameRecord;
	public uint turtleJumpsStreakGameRecord;
	public uint distanceSwimStreakGameRecord;
	public uint distanceFlyStreakGameRecord;
	public uint distanceFloatStreakGameRecord;
	public uint distanceHyperSpaceStreakGameRecord;
	public uint distanceNotSwimStreakGameRecord;

	// Streaks (zeroed by ResetForNewGame, and in play)
	public uint asteroidsAvoidedStreak;
	public uint bubbleHopsStreak;
	public uint bubbleSpacePopsStreak;
	public uint distanceSwimStreak;
	public uint distanceFlyStreak;
	public uint distanceFloatStreak;
	public uint distanceHyperSpaceStreak;
	public uint distanceNotSwimStreak;
	public uint distanceShadowCastStreak;
	public uint distanceShieldStreak;
	public uint distanceTurboStreak;
	public uint distanceTurboSwimStreak;
	public uint distanceNitroStreak;
	public uint distanceNitroSwimStreak;
	public uint fishAvoidedStreak;
	public uint touchesFlyStreak;
	public uint touchesFloatStreak;
	public uint turtleJumpsStreak;

	// Totals
	public uint asteroidsAvoidedTotal;
	public uint boostsUsedTotal;
	public uint extraCoinsBoostsUsedTotal;
	public uint sharkTimeBoostsUsedTotal;
	public uint spaceStartBoostsUsedTotal;
	public uint headStartBoostsUsedTotal;
	public uint turboPowerUpsBoostsUsedTotal;
	public uint sharkDistanceBoostsUsedTotal;
	public uint bouysPassedWaterTotal;
	public uint bouysPassedAirTotal;
	public uint bouysPassedSpaceTotal;
	public uint bouysPassedInBellyTotal;
	public uint bouysTouchedTotal;
	public uint bubbleHopsTotal;
	public uint bubbleSpacePopsTotal;
	public uint coinGroupsCollectedTotal;
	public uint coinsTotal;
	public uint coinsHyperSpaceTotal;
	public uint coinsMagnetTotal;
	public uint distanceSwimTotal;
	public uint distanceFlyTotal;
	public uint distanceFloatTotal;
	public uint distanceHyperSpaceTotal;
	public uint distanceTurboTotal;
	public uint distanceNitroTotal;
	public uint distanceShadowCastTotal;
	public uint escapesUsedTotal;
	public uint hyperspaceVisitsTotal;
	public uint jumpsTotal;
	public uint nitrosTotal;
	public uint pearlsTotal;
	public uint pearlsSpaceTotal;
	public uint powerUpCollectedTotal;
	public uint powerUpBoostCollectedTotal;
	public uint powerUpCoinsSpaceCollectedTotal;
	public uint sharkScaresTotal;
	public uint sharkSnapsTotal;
	public uint squidsScaredTotal;
	public uint touchesTotal;
	public uint touchesFlyTotal;
	public uint touchesFloatTotal;
	public uint turbosTotal;
	public uint turtleHitTotal;
	public uint waterBubblesPoppedWithShieldTotal;
	public uint gamesPlayed;
	public uint challengesCompleted;
	public uint shopVisits;

	// Records (meters)
	public uint distanceRecord;
	public uint distanceDailyRecord;
	/// <summary>
	/// Compared for equality with DateTime.Today, so only a value set from DateTime.Today on the
	/// same day matches; the default value makes the first check reset the daily record.
	/// </summary>
	public DateTime distanceDailyRecordDate;
	public uint previousDistance;
	public float distanceAverage;
	public uint coinGroupsCollectedRecord;
	public uint distanceSwimStreakRecord;
	public uint distanceFlyStreakRecord;
	public uint distanceFloatStreakRecord;
	public uint distanceHyperSpaceStreakRecord;
	public uint distanceNotSwimStreakRecord;

	// Progress
	public int level;
	public int starsCollected;
	public int currentTutorialStep;
	public List<string> newBoost = new List<string>();
	public float ufoTimer;
	public int videoAdsWatchedToday;
	public DateTime videoAdsDate;

	public void Save()
	{
		// DateTimeConverter is passed on both write and read so the DateTime fields round-trip the
		// same way.
		PlayerPrefs.SetString(_key, JsonWriter.Serialize(this, new DateTimeConverter()));
		PlayerPrefs.Save();
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey(_key))
		{
			_instance = JsonReader.Deserialize<Stats>(PlayerPrefs.GetString(_key), new DateTimeConverter());
		}
	}

	public void Reset()
	{
		// Unlike ShopData.Reset, this does not save; the stored copy stays until Save runs, and a
		// Load before then brings it back.
		_instance = new Stats();
	}

	public void ResetForNewGame()
	{
		// Fields are cleared one by one, so a new per-game or streak field must also be added
		// here, or it carries over from one game to the next.
		coinsGame = 0;
		distanceGame = 0;
		coinGroupsCollectedGame = 0;
		bouysTouchedGame = 0;
		boostsUsedGame = 0;
		bouysPassedWaterGame = 0;
		bouysPassedAirGame = 0;
		bouysPassedSpaceGame = 0;
		bubbleHopsGame = 0;
		bubbleSpacePopsGame = 0;
		coinsHyperSpaceGame = 0;
		coinsMagnetGame = 0;
		distanceSwimGame = 0;
		distanceFlyGame = 0;
		distanceFloatGame = 0;
		distanceHyperSpaceGame = 0;
		escapesUsedGame = 0;
		jumpsGame = 0;
		nitrosGame = 0;
		pearlsGame = 0;
		powerUpCollectedGame = 0;
		powerUpBoostCollectedGame = 0;
		powerUpCoinsSpaceCollectedGame = 0;
		sharkScaresGame = 0;
		sharkSnapsGame = 0;
		squidsScaredGame = 0;
		touchesGame = 0;
		touchesFlyGame = 0;
		touchesFloatGame = 0;
		turbosGame = 0;
		turtleBellyTouchGame = 0;
		turtleJumpsGame = 0;
		swimTimeGame = 0;
		flyTimeGame = 0;
		floatTimeGame = 0;

		bubbleHopsStreakGameRecord = 0;
		turtleJumpsStreakGameRecord = 0;
		distanceSwimStreakGameRecord = 0;
		distanceFlyStreakGameRecord = 0;
		distanceFloatStreakGameRecord = 0;
		distanceHyperSpaceStreakGameRecord = 0;
		distanceNotSwimStreakGameRecord = 0;

		asteroidsAvoidedStreak = 0;
		bubbleHopsStreak = 0;
		bubbleSpacePopsStreak = 0;
		distanceSwimStreak = 0;
		distanceFlyStreak = 0;
		distanceFloatStreak = 0;
		distanceHyperSpaceStreak = 0;
		distanceNotSwimStreak = 0;
		distanceShadowCastStreak = 0;
		distanceShieldStreak = 0;
		distanceTurboStreak = 0;
		distanceTurboSwimStreak = 0;
		distanceNitroStreak = 0;
		distanceNitroSwimStreak = 0;
		fishAvoidedStreak = 0;
		touchesFlyStreak = 0;
		touchesFloatStreak = 0;
		turtleJumpsStreak = 0;

		// A new day starts today's record and today's video ads over
		if (distanceDailyRecordDate != DateTime.Today)
		{
			distanceDailyRecord = 0;
			distanceDailyRecordDate = DateTime.Today;
		}
		if (videoAdsDate != DateTime.Today)
		{
			videoAdsWatchedToday = 0;
			videoAdsDate = DateTime.Today;
		}
	}

	public void UpdateRecords()
	{
		// previousDistance is overwritten before anything else, so it holds the last finished
		// game's distance even when that game set no record.
		previousDistance = distanceGame;
		if (distanceGame > distanceRecord)
		{
			distanceRecord = distanceGame;
		}
		// This repeats the date check of ResetForNewGame, so a game that runs past midnight is
		// compared against a fresh daily record dated today.
		if (distanceDailyRecordDate != DateTime.Today)
		{
			distanceDailyRecord = 0;
			distanceDailyRecordDate = DateTime.Today;
		}
		if (distanceGame > distanceDailyRecord)
		{
			distanceDailyRecord = distanceGame;
		}
	}

	// Running average over the games played (gamesPlayed already counts this one)
	public void UpdateAverage()
	{
		// Incremental mean: with an average of 100 over 2 games and a third game of 400,
		// gamesPlayed = 3 gives 100 + (400 - 100) / 3 = 200. The subtraction is done in float
		// because distanceAverage is float, so a shorter game lowers the average; Math.Max keeps a
		// gamesPlayed of 0 from dividing by zero.
		distanceAverage += (distanceGame - distanceAverage) / Math.Max(gamesPlayed, 1u);
	}

	public int GetNrOfStarsNeededToPassLevel(int level)
	{
		// Stars needed rise by one per level from 3 at level 0 and stop at 10: level 4 needs 7,
		// and level 7 and above need 10.
		return Math.Min(3 + level, 10);
	}

	public int GetLevelReward(int level)
	{
		// The reward grows linearly: level 0 gives 500, and level 4 gives 500 + 4 * 250 = 1500.
		return 500 + level * 250;
	}

	public static Stats instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Stats();
			}
			return _instance;
		}
	}
}
