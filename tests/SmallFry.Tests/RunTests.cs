using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The run (src/PageGame.cs, src/Field.cs, src/Fry.cs): a new player's first run, steered with the touch as a player
// does. Where a job needs an object beside the fish, the Field adds its own object with its own private Add... method
// (called by reflection), or its own power-up is reset, as the Field itself does further ahead.
public class RunTests
{
	static readonly Vector2 centre = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);

	// Play, the first tutorial page's OK, and the fish swims
	static Field StartRun()
	{
		Game.Start();
		Game.Tap("Play");
		Game.Tap("OK");
		return (Field)Private(Private(FishMain.instance, "_currentPage"), "_field");
	}

	static object Private(object owner, string name)
	{
		return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	static object Add(Field field, string method, params object[] args)
	{
		return typeof(Field).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(field, args);
	}

	static bool WaitUntil(Func<bool> done, float seconds)
	{
		for (int frame = 0; frame < seconds / Engine.FRAME_TIME && !done(); frame++) Engine.Frame();
		return done();
	}

	// As a player steers: holds (the fish turns down) while it heads above the depth, lets go while it heads below
	static bool Steer(Field field, Func<float> depth, Func<bool> done, float seconds)
	{
		for (int frame = 0; frame < seconds / Engine.FRAME_TIME && !done(); frame++)
		{
			float ahead = field.fry.fieldY - Mathf.Sin(NMMath.DegreesToRadians(field.fry.rotation)) * field.fry.speed * 0.2f;
			if (ahead > depth()) Input.TouchDown(centre);
			else Input.TouchUp();
			Engine.Frame();
		}
		Input.TouchUp();
		Engine.Frame();
		return done();
	}

	// The Field's power-up, reset where Field.HandlePowerUp puts one; it comes at the fish, which swims into it
	static void CatchPowerUp(Field field, PowerUpTypes type)
	{
		PowerUp powerUp = (PowerUp)Private(field, "_powerUp");
		powerUp.Reset(field.offsetX + field.visibleWidth * 2, Defines.WATER_DEPTH * 0.5f, type);
		field.fry.container.AddChild(powerUp);
		Assert.True(Steer(field, () => powerUp.fieldY, () => powerUp.collected, 10));
	}

	// A bubble where the flying fish is: it hops off it (in space: pops it, or floats off in it)
	static void Hop(Field field)
	{
		uint bubbles = Stats.instance.bubbleHopsGame + Stats.instance.bubbleSpacePopsGame;
		FishStates state = field.fry.state;
		Add(field, "AddBubble", field.fry.fieldX + 20, field.fry.fieldY, false);
		Assert.True(WaitUntil(() => Stats.instance.bubbleHopsGame + Stats.instance.bubbleSpacePopsGame > bubbles || field.fry.state != state, 1));
		Game.Wait(0.3f);
	}

	// Held down, the fish drags along the bottom and slows down; the shark catches up and eats it
	static void GetEaten(Field field)
	{
		Input.TouchDown(centre);
		Assert.True(WaitUntil(() => field.fry.state == FishStates.Eaten, 60));
		Input.TouchUp();
		Game.Wait(1.5f);
	}

	[Fact]
	public void HoldingDivesLettingGoLeapsOutToFlyAndTheDistanceIsShown()
	{
		Field field = StartRun();
		float depth = field.fry.fieldY;

		Game.Hold(0, 0, 1);
		Assert.True(field.fry.fieldY < depth - 100);
		Assert.True(WaitUntil(() => field.fry.state == FishStates.Flying, 5));
		Assert.Equal(1u, Stats.instance.jumpsGame);
		Assert.Contains("sprite Fish_Fry_Body_Flying", Game.Screen());
		Assert.True(WaitUntil(() => field.fry.state == FishStates.Swiming, 5));

		Assert.True(Stats.instance.distanceSwimGame > 0 && Stats.instance.distanceFlyGame > 0);
		Assert.Equal((uint)(field.offsetX / Defines.METER), Stats.instance.distanceGame);
		Assert.True(Game.Shows(Stats.instance.distanceGame + "m"));

		// The ocean's tiles scroll with the distance, wrapped to one tile
		Ocean ocean = (Ocean)Private(field, "_ocean");
		Assert.Equal(ocean.offset - Math.Floor(ocean.offset / ocean.tileWidth) * ocean.tileWidth, ocean.wrappedOffset, 3);
	}

	[Fact]
	public void ClamsAreCollectedDoubledByTheCoinDoublerAndAPearlToo()
	{
		Field field = StartRun();
		Settings.instance.coinDoublerEnabled = true;

		// A string of 12 clams (as Field.CreateCoins lays them) just ahead, at the fish's depth
		Add(field, "AddCoinGroupString", field.fry.fieldX + 150, field.fry.fieldY, 0f, 0f);
		Assert.True(WaitUntil(() => Stats.instance.coinGroupsCollectedGame == 1, 2));
		Assert.Equal(24u, Stats.instance.coinsBalance);
		Game.Wait(3);
		Assert.True(Game.Shows("x24"));

		CatchPowerUp(field, PowerUpTypes.Pearl);
		Assert.Equal(1u, Stats.instance.pearlsBalance);
		Game.Wait(1);
		Assert.True(Game.Shows("x1"));
	}

	[Fact]
	public void PowerUpsMagnetShieldDashAndBonusClams()
	{
		Field field = StartRun();

		CatchPowerUp(field, PowerUpTypes.Magnet);
		Assert.Contains("sprite Attract", Game.Screen());
		// Clams above the fish's way: the magnet pulls them in
		Add(field, "AddCoinGroupString", field.fry.fieldX + 150, Defines.WATER_DEPTH * 0.5f + 100, 0f, 0f);
		Assert.True(Steer(field, () => Defines.WATER_DEPTH * 0.5f, () => Stats.instance.coinsMagnetGame == 12, 2));

		CatchPowerUp(field, PowerUpTypes.Shield);
		Assert.Contains("sprite Shield", Game.Screen());
		// A bubble under water (a crab's) only pops on the shield
		float speed = field.fry.speed;
		Add(field, "AddBubble", field.fry.fieldX + 60, field.fry.fieldY, false);
		Assert.True(WaitUntil(() => Stats.instance.waterBubblesPoppedWithShieldTotal == 1, 1));
		Assert.True(field.fry.speed >= speed);

		float x = field.fry.fieldX;
		CatchPowerUp(field, PowerUpTypes.Boost);
		Assert.Equal(FishStates.Boost, field.fry.state);
		Assert.True(WaitUntil(() => field.fry.state != FishStates.Boost, 5));
		Assert.True(field.fry.fieldX > x + (Defines.FISH_BOOST_DISTANCE - 35) * Defines.METER);

		uint clams = Stats.instance.coinsGame;
		CatchPowerUp(field, PowerUpTypes.Coins);
		Assert.Equal(clams + 20, Stats.instance.coinsGame);
		Game.Wait(3);
		Assert.True(Game.Shows("x" + Stats.instance.coinsGame));
		Assert.Equal(4u, Stats.instance.powerUpCollectedGame);
	}

	[Fact]
	public void BubbleHopsTurnTheTurboOnAndLeadToSpaceWhereBubblesTurnTheNitroOn()
	{
		Field field = StartRun();
		Game.Hold(0, 0, 1);
		Assert.True(WaitUntil(() => field.fry.state == FishStates.Flying, 5));

		Hop(field);
		Hop(field);
		Assert.False(field.fry.isTurboActive);
		Hop(field);
		Assert.True(field.fry.isTurboActive);
		Assert.Equal(1u, Stats.instance.turbosGame);
		Assert.Contains("sprite Turbo", Game.Screen());

		for (int hops = 0; hops < 20 && field.fry.state == FishStates.Flying; hops++) Hop(field);
		Assert.Equal(FishStates.Floating, field.fry.state);
		Assert.True(field.fry.fieldY > Defines.SKY_HEIGHT);

		while (!field.fry.isNitroActive && Stats.instance.bubbleSpacePopsGame < 10) Hop(field);
		Assert.True(field.fry.isNitroActive);
		Assert.Equal(1u, Stats.instance.nitrosGame);
		Assert.Contains("sprite Nitro", Game.Screen());

		// An asteroid pops the bubble: the fish spins as it falls, within one turn, into the sea
		Add(field, "AddAsteroid", field.fry.fieldX, field.fry.fieldY, "Asteroid");
		float spin = 0;
		Assert.True(WaitUntil(() => (spin = Math.Max(spin, Math.Abs((float)Private(field.fry, "_rotationSpinning")))) > 0 && field.fry.state == FishStates.Swiming, 10));
		Assert.True(spin < 360);
	}

	[Fact]
	public void FloatingInSpaceTheUfoTakesTheFishToHyperspaceAndBack()
	{
		Field field = StartRun();
		// Where the space_start boost starts the fish (Field.EndBoostSelect)
		field.fry.StartInSpace();
		Assert.True(WaitUntil(() => field.fry.fieldY < Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 0.4f, 3));
		for (int taps = 0; taps < 5; taps++)
		{
			Game.Tap(0, 0);
			Game.Wait(0.2f);
		}
		Assert.True(field.fry.fieldY > Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 0.5f);
		Assert.Equal(5u, Stats.instance.touchesFloatGame);

		// The first UFO comes after 2.5 + 7.5 s afloat (Field); here after 2.5 s, at the fish's height, beside it
		Stats.instance.ufoTimer = 0.1f;
		Ufo ufo = (Ufo)Private(field, "_ufo");
		for (int taps = 0; taps < 20 && ufo.obsolete; taps++)
		{
			Game.Tap(0, 0);
			Game.Wait(0.2f);
		}
		ufo.baseY = field.fry.fieldY;
		typeof(Ufo).GetField("_distance", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ufo, 0f);
		Assert.True(WaitUntil(() => field.fry.state == FishStates.In_Ufo, 2));
		Assert.Equal(1u, Stats.instance.hyperspaceVisitsTotal);
		Assert.Contains("sprite Tutorial_5", Game.Screen());

		// A swipe up takes the next lane
		Game.Tap("OK", 0);
		float lane = field.fry.fieldY;
		Input.TouchDown(centre);
		Engine.Frame();
		Input.TouchDown(centre + new Vector2(0, 30 * Futile.displayScale));
		Engine.Frame();
		Input.TouchUp();
		Game.Wait(0.5f);
		Assert.True(field.fry.fieldY > lane + field.fry.laneSpacing * 0.5f);

		// Sooner or later an asteroid throws the fish back to space, with a flash
		Assert.True(WaitUntil(() => field.fry.state != FishStates.In_Ufo, 20));
		Assert.Equal(FishStates.Floating, field.fry.state);
		Assert.Contains("sprite Blank at (0, 0)", Game.Screen());

		// Untapped, the bubble sinks onto the clouds and pops, and the fish falls back into the sea
		Assert.True(WaitUntil(() => field.fry.state == FishStates.Swiming, 10));
		Assert.True(Stats.instance.distanceFloatGame > 0);
	}

	[Fact]
	public void CreaturesHitTheFish()
	{
		Field field = StartRun();

		float speed = field.fry.speed;
		ActorContainer jellyfish = (ActorContainer)Add(field, "AddJellyfish", field.fry.fieldX + 400, Defines.WATER_DEPTH * 0.5f);
		Assert.True(Steer(field, () => jellyfish.fieldY, () => field.fry.isInvincible, 3));
		Assert.True(field.fry.shockTime > 0 && field.fry.speed < speed);
		Assert.Contains("sprite Fish_Shock", Game.Screen());
		Assert.Contains("sprite Blank at (0, 0)", Game.Screen());
		Steer(field, () => Defines.WATER_DEPTH * 0.5f, () => false, 1);

		speed = field.fry.speed;
		ActorContainer fish = (ActorContainer)Add(field, "AddFish", field.fry.fieldX + 400, Defines.WATER_DEPTH * 0.5f, false);
		Assert.True(Steer(field, () => fish.fieldY, () => field.fry.isInvincible, 3));
		Assert.True(field.fry.speed < speed);
		Assert.Contains("sprite Blank at (0, 0)", Game.Screen());
		Steer(field, () => Defines.WATER_DEPTH * 0.5f, () => false, 1);

		ActorContainer octopus = (ActorContainer)Add(field, "AddOctopus", field.fry.fieldX + 400, Defines.WATER_DEPTH * 0.5f);
		Assert.True(Steer(field, () => octopus.fieldY, () => Stats.instance.squidsScaredGame == 1, 3));
		Game.Wait(0.5f);
		Assert.Contains("sprite Splat", Game.Screen());
		Steer(field, () => Defines.WATER_DEPTH * 0.5f, () => false, 1);

		// Where Field.CreateSwordfish puts one; its warning shows first
		Swordfish swordfish = (Swordfish)Add(field, "AddSwordfish", field.fry.fieldX + 400, Mathf.Min(field.fry.fieldY, -Defines.OBSTACLE_SPACING * 2));
		Steer(field, () => swordfish.fieldY, () => false, 0.5f);
		Assert.Contains("sprite Swordfish_Warning_0", Game.Screen());
		Assert.True(Steer(field, () => swordfish.fieldY, () => swordfish.state == SwordfishStates.Normal, 3));
		speed = field.fry.speed;
		Assert.True(Steer(field, () => swordfish.fieldY, () => field.fry.isInvincible, 2));
		Assert.True(field.fry.speed < speed);
		Assert.Contains("sprite Blank at (0, 0)", Game.Screen());
	}

	[Fact]
	public void PassingABuoyStartsTheNextSection()
	{
		Field field = StartRun();

		// Close under the surface, the fish brushes the buoy at 250 m
		Assert.True(Steer(field, () => -50, () => field.section == 1, 40));
		Assert.Equal(1u, Stats.instance.bouysTouchedGame);
		Assert.Equal(1u, Stats.instance.bouysPassedWaterGame);
		Assert.True(Game.Shows("1 ") && Game.Shows("250m"));
	}

	[Fact]
	public void EatenByTheSharkTheFishEscapesForAPearl()
	{
		Field field = StartRun();
		Stats.instance.pearlsBalance = 3;
		Stats.instance.pearlsTotal = 3;

		GetEaten(field);
		Assert.True(Game.Shows("Escape") && Game.Shows("Skip"));
		Game.Tap("Escape");
		Assert.Equal(2u, Stats.instance.pearlsBalance);
		Assert.Equal(1u, Stats.instance.escapesUsedGame);
		Assert.Equal(SharkStates.Knocked_Out, field.shark.state);
		Assert.Equal(FishStates.Swiming, field.fry.state);
		Assert.Equal(FieldStates.Playing, field.state);
		Assert.True(Game.Shows("x2"));
		Assert.False(Game.Shows("Skip"));
	}

	[Fact]
	public void EatenByTheSharkTheFishEscapesForAVideo()
	{
		Field field = StartRun();
		Stats.instance.pearlsTotal = 1;

		GetEaten(field);
		// The second escape button, the video's
		Match video = Regex.Matches(Game.Screen(), "^button \"Escape\" at \\((-?\\d+), (-?\\d+)\\)$", RegexOptions.Multiline).Last();
		Game.Tap(float.Parse(video.Groups[1].Value), float.Parse(video.Groups[2].Value));
		Game.Wait(1);
		Assert.True(Game.Shows("Watch a video"));
		Game.Tap("OK");
		Assert.Equal(1, Stats.instance.videoAdsWatchedToday);
		Assert.True(Game.Shows("Thanks for watching!"));
		Assert.Equal(0u, Stats.instance.pearlsBalance);
		Assert.Equal(1u, Stats.instance.escapesUsedGame);
		Assert.Equal(FishStates.Swiming, field.fry.state);
	}

	[Fact]
	public void EatenByTheSharkWithoutEscapeTheRunEndsOnTheGameOverPage()
	{
		Field field = StartRun();
		Stats.instance.pearlsTotal = 1;
		int gameOvers = 0;
		field.GameOver += () => gameOvers++;

		GetEaten(field);
		Assert.Equal(1, gameOvers);
		uint distance = Stats.instance.distanceGame;
		Game.Tap("Skip");
		Assert.True(WaitUntil(() => Game.page == PageTypes.GameOverPage, 10));
		Assert.Equal(distance, Stats.instance.distanceRecord);
		Assert.Contains("\"distanceRecord\":" + distance, PlayerPrefs.GetString("Stats"));
		Game.Wait(2);
		Assert.True(Game.Shows("Play again"));

		// The run's distance was reported to the leaderboard that the settings page opens
		Game.Back();
		Game.Tap("Settings");
		Assert.Contains("PlayGameServices: leaderboard Best_Distance: Player " + distance, Game.Logged(() => Game.Tap("Button_Leaderboards_G+")));
	}

	[Fact]
	public void EatenByTheSharkWithoutPearlsTheEscapeOpensTheBank()
	{
		Field field = StartRun();
		Stats.instance.pearlsTotal = 1;

		GetEaten(field);
		Game.Tap("Escape");
		Assert.True(Game.Shows("Not enough pearls to escape."));
		// Back closes the bank; the escape's time runs out and the run ends
		Game.Back();
		Assert.False(Game.Shows("Not enough pearls to escape."));
		Assert.True(WaitUntil(() => Game.page == PageTypes.GameOverPage, 10));
		Assert.Equal(0u, Stats.instance.escapesUsedGame);
	}
}
