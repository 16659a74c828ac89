using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// The jobs around a run: boosts before it, pause, the tutorial, the daily challenge, the results and the levels,
// the rating prompt, interstitial ads and the message bar
public class FlowTests
{
	// A player who has done the tutorial (the tutorial's own test starts without this)
	private static void StartTutorialDone()
	{
		Game.Start();
		Settings.instance.showTutorial = false;
		Stats.instance.currentTutorialStep = 4;
	}

	// A run without a touch: the shark catches the fish, and the game-over page follows
	private static void PlayUntilCaught()
	{
		Game.Tap("Play");
		if (Game.Shows("Start")) Game.Tap("Start");
		for (int second = 0; second < 120 && Game.page == PageTypes.GamePage; second++) Game.Wait(1);
		Assert.Equal(PageTypes.GameOverPage, Game.page);
		Game.Wait(1);
	}

	// The first challenge (Clams1: collect 250 clams) is one clam short, so the run's first clam completes it
	private static void OneClamShortOfTheFirstChallenge()
	{
		Challenges.instance.GetActiveChallenge(0).inProgress = true;
		Stats.instance.coinsTotal = 249;
	}

	[Fact]
	public void BoostsArePaidWithClamsBeforeARunAndALockedOneSaysSo()
	{
		StartTutorialDone();
		Stats.instance.level = 8;
		Stats.instance.coinsBalance = 1000;
		Game.Tap("Play");
		TapLastBuoy();
		Assert.True(Game.Shows("Boost locked") && Game.Shows("Reach level 10 to unlock this boost."));
		Assert.Empty(Settings.instance.activeBoosts);
		Game.Tap("Start");
		Assert.Equal(1000u, Stats.instance.coinsBalance);
		Assert.Equal(0u, Stats.instance.boostsUsedGame);
		Game.Tap("Button_Pause", 1);
		Game.Tap("Quit");

		Stats.instance.level = 9;
		Game.Tap("Play");
		TapLastBuoy();
		Assert.Equal(new[] { "space_start" }, Settings.instance.activeBoosts);
		Assert.Contains("sprite Boost_Badge_Space_Start_0", Game.Screen());
		Game.Tap("Start");
		Assert.Equal(250u, Stats.instance.coinsBalance);
		Assert.Equal(750u, Stats.instance.coinsSpend);
		Assert.Equal(1u, Stats.instance.spaceStartBoostsUsedTotal);
		Assert.Contains("sprite Clouds_Foreground", Game.Screen());
	}

	// The buoys' placeholder pictures make their hit areas overlap, the later buoy on top: the last one (space_start)
	// is the one that a tap on its own buoy reaches
	private static void TapLastBuoy()
	{
		Match buoy = Regex.Matches(Game.Screen(), @"sprite Boost_Bouy at \((-?\d+), (-?\d+)\)").OrderBy(m => int.Parse(m.Groups[1].Value)).Last();
		Game.Tap(float.Parse(buoy.Groups[1].Value), float.Parse(buoy.Groups[2].Value));
		Game.Wait(0.5f);
	}

	[Fact]
	public void ARunPausesResumesAndQuitsToTheTitle()
	{
		StartTutorialDone();
		Game.Tap("Play");
		Game.Wait(3);

		Game.Tap("Button_Pause", 1);
		Assert.True(Game.Shows("Paused"));
		uint distance = Stats.instance.distanceGame;
		Game.Wait(2);
		Assert.Equal(distance, Stats.instance.distanceGame);
		Game.Tap("Resume", 1);
		Assert.False(Game.Shows("Paused"));
		Game.Wait(2);
		Assert.True(Stats.instance.distanceGame > distance);

		Game.Back(1);
		Assert.True(Game.Shows("Paused"));
		Game.Tap("Resume", 1);
		Engine.Pause(true);
		Engine.Pause(false);
		Game.Wait(1);
		Assert.True(Game.Shows("Paused"));

		Game.Tap("Quit");
		Assert.Equal(PageTypes.TitlePage, Game.page);
		Assert.Equal(0u, Stats.instance.distanceGame);
	}

	[Fact]
	public void TheTutorialShowsOneStepARunUntilItIsDone()
	{
		Game.Start();
		string[] steps = { "Touch and hold to dive.", "In the air, touch to dive", "Floating in a", "The shark is coming!" };
		for (int step = 0; step < 4; step++)
		{
			Game.Tap("Play");
			Assert.True(Game.Shows("How to play"));
			Assert.Contains(steps[step], Game.Screen());
			Game.Tap("OK", 1);
			Assert.False(Game.Shows("How to play"));
			Assert.Equal(step + 1, Stats.instance.currentTutorialStep);
			Game.Wait(1);
			Assert.Equal(step < 3, Game.Shows("Release"));
			Game.Tap("Button_Pause", 1);
			Game.Tap("Quit");
		}
		Assert.False(Settings.instance.showTutorial);

		Game.Tap("Play");
		Game.Wait(2);
		Assert.False(Game.Shows("How to play"));
	}

	// The time server answers on a thread of its own: a second of frames, slowed down until its answer is in (the same
	// number of frames each time, so that the run after it is the same)
	private static void WaitForTheTimeServer()
	{
		for (int frame = 0; frame < 60; frame++)
		{
			if (DailyChallenge.instance.syncState == DailyChallengeRemoteTimeState.Loading) Thread.Sleep(50);
			Engine.Frame();
		}
	}

	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// A player at level 4 (where the daily challenge starts) asking the time server on this port
	private static void StartDailyChallengeLevel(int port)
	{
		Settings.instance.showTutorial = false;
		Stats.instance.currentTutorialStep = 4;
		Stats.instance.level = 3;
		DailyChallenge.timeServerUrl = "http://localhost:" + port + "/";
	}

	private static Field field
	{
		get
		{
			object page = typeof(FishMain).GetField("_currentPage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(FishMain.instance);
			return (Field)typeof(PageGame).GetField("_field", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
		}
	}

	// Swims up to the bottle, then keeps the fish at the surface (dives above it, rises below it) until it has passed
	private static void SwimThroughTheBottle()
	{
		Bottle bottle = field.bottle;
		Fry fry = field.fry;
		bool touching = false;
		float y = fry.fieldY;
		for (int frame = 0; frame < 60 * 60 && fry.fieldX < bottle.fieldX + 1000; frame++)
		{
			bool dive = fry.fieldX > bottle.fieldX - 3000 && fry.fieldY + 10 * (fry.fieldY - y) > 0;
			y = fry.fieldY;
			if (dive && !touching) Input.TouchDown(new Vector2(UnityEngine.Screen.width * 0.75f, UnityEngine.Screen.height * 0.5f));
			if (!dive && touching) Input.TouchUp();
			touching = dive;
			Engine.Frame();
		}
		Input.TouchUp();
		Engine.Frame();
	}

	[Fact]
	public void TheDaysLastBottleFoundInARunGivesTheReward()
	{
		HttpListener server = TimeServer.Start(FreePort());
		try
		{
			Game.Start();
			StartDailyChallengeLevel(new Uri(server.Prefixes.First()).Port);
			DailyChallenge challenge = DailyChallenge.instance;
			challenge.challengeDate = DateTime.Today;
			challenge.state = DailyChallengeState.Challenge_Active;
			challenge.bottleDistances = new float[] { 100, 600, 1000 };
			challenge.bottlesFound = new bool[] { false, true, true };
			uint clams = Stats.instance.coinsBalance;
			int freeBoosts = Boosts.instance.boosts.Sum(boost => boost.freeAvailableAmount);

			Game.Tap("Play");
			WaitForTheTimeServer();
			Assert.Equal(DailyChallengeRemoteTimeState.Succes, challenge.syncState);
			Game.Tap("Start", 3);
			Assert.True(Game.Shows("Daily challenge: find the bottles!"));
			Assert.Contains("sprite Progress_Marker_Bottle", Game.Screen());
			Assert.Equal(100 * Defines.METER, field.bottle.fieldX);

			SwimThroughTheBottle();
			Assert.True(Game.Shows("Daily challenge: find the bottles!"));
			Assert.Equal(new[] { true, true, true }, challenge.bottlesFound);
			Assert.Equal(DailyChallengeState.Challenge_Done, challenge.state);
			Assert.Equal(DateTime.Today, challenge.reward.date);
			uint clamsWon = Stats.instance.coinsBalance - clams - Stats.instance.coinsGame;
			uint pearlsWon = Stats.instance.pearlsBalance - Stats.instance.pearlsGame;
			int freeBoostsWon = Boosts.instance.boosts.Sum(boost => boost.freeAvailableAmount) - freeBoosts;
			switch (challenge.reward.type)
			{
			case DailyRewardTypes.Coins:			Assert.Equal((500u, 0u, 0), (clamsWon, pearlsWon, freeBoostsWon)); break;
			case DailyRewardTypes.Pearls:			Assert.Equal((0u, 3u, 0), (clamsWon, pearlsWon, freeBoostsWon)); break;
			case DailyRewardTypes.Coins_Jackpot:	Assert.Equal((5000u, 0u, 0), (clamsWon, pearlsWon, freeBoostsWon)); break;
			case DailyRewardTypes.Pearls_Jackpot:	Assert.Equal((0u, 25u, 0), (clamsWon, pearlsWon, freeBoostsWon)); break;
			default:								Assert.Equal((0u, 0u, 3), (clamsWon, pearlsWon, freeBoostsWon)); break;
			}
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void ASavedChallengeOfAnEarlierDayMakesWayForANewOne()
	{
		HttpListener server = TimeServer.Start(FreePort());
		try
		{
			Game.Start();
			DailyChallenge old = DailyChallenge.instance;
			old.challengeDate = DateTime.Today.AddDays(-1);
			old.state = DailyChallengeState.Challenge_Done;
			old.bottlesFound = new bool[] { true, true, true };
			old.Save();
			Game.Restart();
			StartDailyChallengeLevel(new Uri(server.Prefixes.First()).Port);
			Assert.Equal(DateTime.Today.AddDays(-1), DailyChallenge.instance.challengeDate);

			Game.Tap("Play");
			WaitForTheTimeServer();
			DailyChallenge challenge = DailyChallenge.instance;
			Assert.Equal(DateTime.Today, challenge.challengeDate);
			Assert.Equal(DailyChallengeState.Challenge_Active, challenge.state);
			Assert.Equal(new[] { false, false, false }, challenge.bottlesFound);
			for (int i = 0; i < DailyChallenge.NR_OF_BOTTLES; i++) Assert.InRange(challenge.bottleDistances[i], 100 + i * 350, 300 + i * 450);
			Game.Tap("Start", 3);
			Assert.True(Game.Shows("Daily challenge: find the bottles!"));
			Assert.Contains("sprite Progress_Marker_Bottle", Game.Screen());
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void WithoutAnAnswerFromTheTimeServerARunHasNoDailyChallenge()
	{
		Game.Start();
		StartDailyChallengeLevel(FreePort());

		Game.Tap("Play");
		WaitForTheTimeServer();
		Assert.Equal(DailyChallengeRemoteTimeState.Error, DailyChallenge.instance.syncState);
		Game.Tap("Start", 3);
		Assert.False(Game.Shows("Daily challenge: find the bottles!"));
		Assert.DoesNotContain("sprite Progress_Marker_Bottle", Game.Screen());
		Assert.Null(field.bottle);
		Assert.Equal(DailyChallengeState.Idle, DailyChallenge.instance.state);
	}

	[Fact]
	public void TheResultsShowTheRunOnSubPagesOneAfterAnother()
	{
		StartTutorialDone();
		PlayUntilCaught();
		Game.Wait(2);

		Assert.True(Game.Shows("Bubble jumps: " + Stats.instance.bubbleHopsGame));
		Assert.True(Game.Shows("Best jump streak: " + Stats.instance.bubbleHopsStreakGameRecord));
		Game.Tap("Button_Arrow_Right", 1);
		Assert.True(Game.Shows("Water vs. air vs. space"));
		Game.Tap("Button_Arrow_Right", 1);
		Assert.True(Game.Shows("Friends") && Game.Shows(" " + Stats.instance.distanceGame + "m"));
		Game.Tap("Button_Arrow_Right", 1);
		Assert.True(Game.Shows("Global"));
		Game.Wait(5);
		Assert.Contains("sprite Crab_Message_Body", Game.Screen());
		Assert.True(Game.Shows("ads."));

		Game.Tap("Shop", 1);	// the tip's button, above the page's own
		Assert.True(Bank.instance.isBankOpen);
		Game.Back(1);
		Assert.False(Bank.instance.isBankOpen);
		Assert.Equal(PageTypes.GameOverPage, Game.page);
		Game.Back();
		Assert.Equal(PageTypes.TitlePage, Game.page);
	}

	[Fact]
	public void AChallengeDoneGivesStarsAndALevelUpUnlocksABoost()
	{
		StartTutorialDone();
		Stats.instance.starsCollected = 2;
		OneClamShortOfTheFirstChallenge();
		Challenges.instance.GetActiveChallenge(0).difficulty = 2;	// its second star comes after the level up
		PlayUntilCaught();
		Assert.True(Game.Shows("Clam Collector"));
		Game.Wait(4);
		Assert.True(Game.Shows("Level up!") && Game.Shows("New boost: Extra Clams"));
		Assert.Equal(1, Stats.instance.level);
		Assert.Equal(0, Stats.instance.starsCollected);
		Assert.Equal(new[] { "extra_coins" }, Stats.instance.newBoost);

		Game.Tap("Play again");	// before the second star has flown
		Assert.Contains("sprite New_Marker", Game.Screen());
		Assert.Empty(Stats.instance.newBoost);
		Game.Restart();
		Assert.Equal(1, Stats.instance.level);
		Assert.Equal(1, Stats.instance.starsCollected);
	}

	[Fact]
	public void ALevelUpWithoutANewBoostPaysClams()
	{
		StartTutorialDone();
		Stats.instance.level = 1;
		Stats.instance.starsCollected = 3;
		OneClamShortOfTheFirstChallenge();
		Challenges.instance.GetActiveChallenge(0).difficulty = 6;	// one star to level 2 (a new boost), five more to level 3
		PlayUntilCaught();
		Game.Wait(4);
		Assert.True(Game.Shows("Level up!") && Game.Shows("New boost: Shark Nap"));
		Game.Wait(8);
		Assert.True(Game.Shows("Level up!") && Game.Shows("x1,000"));
		Assert.False(Game.Shows("New boost: Shark Nap"));
		Game.Wait(5);
		Assert.Equal(3, Stats.instance.level);
		Assert.Equal(Stats.instance.coinsGame + 1000, Stats.instance.coinsBalance);
		Assert.Equal(new[] { "shark_time" }, Stats.instance.newBoost);
	}

	[Fact]
	public void TheRatingPromptAsksOnlyWhileTheResultsShow()
	{
		string beforeTheResults = Game.Logged(() =>
		{
			StartTutorialDone();
			Stats.instance.starsCollected = 2;
			OneClamShortOfTheFirstChallenge();
			PlayUntilCaught();
		});
		Assert.True(Game.Shows("Clam Collector"));
		string results = Game.Logged(() => Game.Wait(10));

		Assert.DoesNotContain("UniRate", beforeTheResults);
		Assert.True(Game.Shows("Bubble jumps: " + Stats.instance.bubbleHopsGame));
		Assert.Single(Regex.Matches(results, "UniRate: Rate Small Fry"));
	}

	[Fact]
	public void InterstitialsShowFromTheFourthSessionAtMostEveryThreeMinutesAndNeverAfterAPurchase()
	{
		string firstSessions = Game.Logged(() =>
		{
			Game.Start();
			for (int session = 2; session <= 3; session++)
			{
				Engine.Pause(true);
				Engine.Pause(false);
			}
		});
		Assert.DoesNotContain("interstitial shown", firstSessions);

		string fourthSession = Game.Logged(() =>
		{
			Engine.Pause(true);
			Engine.Pause(false);
			Game.Tap("Shop");
			Game.Back();
		});
		Assert.Equal(new[] { "Wake" }, Interstitials(fourthSession));

		double shownAt = Convert.ToDouble(PlayerPrefs.GetString("LastAdShownTime"));
		PlayerPrefs.SetString("LastAdShownTime", Convert.ToString(shownAt - 181));
		Assert.Equal(new[] { "PageTitle" }, Interstitials(Game.Logged(() => { Game.Tap("Shop"); Game.Back(); })));

		PlayerPrefs.SetString("LastAdShownTime", "0");
		PlayerPrefs.SetInt("HasMadePurchase", 1);
		Assert.Empty(Interstitials(Game.Logged(() => { Game.Tap("Shop"); Game.Back(); })));
	}

	private static string[] Interstitials(string console)
	{
		return Regex.Matches(console, @"Chartboost: interstitial shown \((\w+)\)").Select(m => m.Groups[1].Value).ToArray();
	}

	[Fact]
	public void TheMessageBarShowsItsMessagesOneAfterAnother()
	{
		Game.Start();
		MessageBar.instance.AddMessageToQueue("First", "one", "Boost_Badge_Empty", 0.7f, 3);
		MessageBar.instance.AddMessageToQueue("Second", "two", "Boost_Badge_Empty", 0.7f, 3);
		Game.Wait(1);
		Assert.True(Game.Shows("First") && Game.Shows("one"));
		Assert.False(Game.Shows("Second"));
		Assert.Equal(1, MessageBar.instance.GetQueueLength());

		Game.Wait(3);
		Assert.False(Game.Shows("First"));
		Assert.True(Game.Shows("Second") && Game.Shows("two"));
		Game.Wait(4);
		Assert.False(Game.Shows("Second"));
		Assert.False(MessageBar.instance.IsMessageOpen());
	}
}
