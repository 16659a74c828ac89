/*
 * Runs xUnit tests against the game's state singletons (Stats, Settings, Challenges, ShopData,
 * Boosts), with PlayerPrefs kept in a JSON file in the temp folder. The constructor points
 * PlayerPrefs at a new file and resets every singleton, so each test starts from defaults. The
 * tests cover a save and load round trip, the per-game reset, records and average distance,
 * cumulative challenge progress, and the level at which each boost power unlocks.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tests share the game's singletons and PlayerPrefs
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StateTests
{
	public StateTests()
	{
		// xUnit builds a new instance of the class for each test, so the new Guid gives every test
		// its own prefs file and no saved state leaks between tests.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "smallfry-" + Guid.NewGuid() + ".json");
		Stats.instance.Reset();
		Settings.instance.Reset();
		Challenges.instance.Reset();
		ShopData.instance.Reset();
		Boosts.instance.Reset();
	}

	[Fact]
	public void WhatIsSavedComesBackAfterARestart()
	{
		Stats.instance.coinsBalance = 1234;
		Stats.instance.distanceDailyRecordDate = new DateTime(2024, 5, 17);
		Settings.instance.fishHat = "Crown";
		Settings.instance.activeBoosts.Add(BoostIds.shark_time);
		Boosts.instance.GetBoost(BoostIds.head_start).freeAvailableAmount = 2;
		ShopData.instance.GetShopItem(ShopItemIds.magnet).ownCount = 3;
		ShopData.instance.fishItemsOwned.Add("Crown");
		Challenges.instance.StartNewChallenges();
		Stats.instance.Save();
		Settings.instance.Save();
		Boosts.instance.Save();
		ShopData.instance.Save();
		Challenges.instance.Save();

		// Changes that are not saved are gone after a restart: the prefs are read from their file again
		Stats.instance.coinsBalance = 0;
		Settings.instance.fishHat = "Empty";
		// This change is not saved, so the final assert expects Load to bring inProgress back to
		// true.
		Challenges.instance.GetActiveChallenge(0).inProgress = false;
		PlayerPrefs.path = PlayerPrefs.path;
		Stats.instance.Load();
		Settings.instance.Load();
		Boosts.instance.Load();
		ShopData.instance.Load();
		Challenges.instance.Load();

		Assert.Equal(1234u, Stats.instance.coinsBalance);
		Assert.Equal(new DateTime(2024, 5, 17), Stats.instance.distanceDailyRecordDate);
		Assert.Equal("Crown", Settings.instance.fishHat);
		Assert.Equal(new[] { BoostIds.shark_time }, Settings.instance.activeBoosts);
		Assert.Equal(2, Boosts.instance.GetBoost(BoostIds.head_start).freeAvailableAmount);
		Assert.Equal(3, ShopData.instance.GetShopItem(ShopItemIds.magnet).ownCount);
		Assert.True(ShopData.instance.ownsFishItem("Crown"));
		Assert.True(Challenges.instance.GetActiveChallenge(0).inProgress);
	}

	[Fact]
	public void ResetForNewGameTwiceOnlyZeroesTheGame()
	{
		Stats stats = Stats.instance;
		stats.distanceGame = 420;
		stats.coinsGame = 30;
		stats.fishAvoidedStreak = 4;
		stats.bubbleHopsStreakGameRecord = 6;
		stats.coinsTotal = 900;
		stats.previousDistance = 420;
		stats.distanceRecord = 500;

		// The second call checks that repeating the reset still clears only the per-game fields:
		// coinsTotal stays 900, previousDistance 420 and distanceRecord 500.
		stats.ResetForNewGame();
		stats.ResetForNewGame();

		Assert.Equal(0u, stats.distanceGame);
		Assert.Equal(0u, stats.coinsGame);
		Assert.Equal(0u, stats.fishAvoidedStreak);
		Assert.Equal(0u, stats.bubbleHopsStreakGameRecord);
		Assert.Equal(900u, stats.coinsTotal);
		Assert.Equal(420u, stats.previousDistance);
		Assert.Equal(500u, stats.distanceRecord);
	}

	/// <summary>
	/// Plays one game in the order the tests rely on: reset, count the game, set its distance, then
	/// update records and average.
	/// </summary>
	private void PlayGame(uint distance)
	{
		Stats.instance.ResetForNewGame();
		Stats.instance.ResetForNewGame();
		Stats.instance.gamesPlayed++;
		Stats.instance.distanceGame = distance;
		Stats.instance.UpdateRecords();
		Stats.instance.UpdateAverage();
	}

	[Fact]
	public void RecordsAndAverageFollowTheGames()
	{
		PlayGame(300);
		PlayGame(100);

		// With games of 300 and 100, both records keep 300 and previousDistance holds the last
		// game's 100. The average is (300 + 100) / 2 = 200.
		Assert.Equal(300u, Stats.instance.distanceRecord);
		Assert.Equal(300u, Stats.instance.distanceDailyRecord);
		Assert.Equal(100u, Stats.instance.previousDistance);
		Assert.Equal(200f, Stats.instance.distanceAverage);
	}

	[Fact]
	public void CumulativeChallengeCountsAcrossGamesAndStaysCompleted()
	{
		Stats.instance.coinsTotal = 1000;

		Stats.instance.ResetForNewGame();
		Challenges.instance.StartNewChallenges();
		Challenge challenge = Challenges.instance.GetInProgressChallenge("Clams1");
		// coinsTotal already starts at 1000, so expecting no completion here means progress counts
		// from when the challenge began. Adding valueNeeded - 10 leaves it 10 short.
		Stats.instance.coinsTotal += challenge.valueNeeded - 10;
		Challenges.instance.UpdateChallenges();
		Assert.False(challenge.completed);

		Stats.instance.ResetForNewGame();
		Challenges.instance.StartNewChallenges();
		Stats.instance.coinsTotal += 10;
		Challenges.instance.UpdateChallenges();
		Assert.True(challenge.completed);

		Stats.instance.ResetForNewGame();
		Challenges.instance.StartNewChallenges();
		Challenges.instance.UpdateChallenges();
		// Starting new challenges again keeps the same completed object rather than replacing it.
		Assert.Same(challenge, Challenges.instance.GetInProgressChallenge("Clams1"));
		Assert.True(challenge.completed);
	}

	[Fact]
	public void EachBoostPowerUnlocksAtItsOwnLevel()
	{
		// Level 0 unlocks no boost.
		Assert.Null(Boosts.instance.GetUnlockedBoostForLevel(0));
		for (int i = 0; i < Boosts.instance.GetBoostCount(); i++)
		{
			Boost boost = Boosts.instance.GetBoost(i);
			for (int power = 0; power < boost.maxPower; power++)
			{
				Assert.Same(boost, Boosts.instance.GetUnlockedBoostForLevel(boost.unlocksAtLevel[power]));

				// The level-up page shows the power that the next level brings: power + 1
				Stats.instance.level = boost.unlocksAtLevel[power] - 1;
				// With the level one below the unlock level, boost.power is expected to be power -
				// 1, so -1 before the first unlock.
				Assert.Equal(power, boost.power + 1);
			}
		}
	}
}
