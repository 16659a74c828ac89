/*
 * Drives the shop and the settings page the way a player would: each test starts the game afresh
 * with its own PlayerPrefs file, taps buttons found by their text, or tabs and items by their
 * screen point, waits for the page to settle, then checks the game's singletons (Stats, Settings,
 * ShopData, Bank, StoreManager) and the described screen. Tests that need state across starts call
 * Game.Restart, which keeps only what was written to PlayerPrefs. A store purchase is expected to
 * end in an error unless GoogleIAB.succeedNextPurchase was called before the tap.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The shop (power-ups, outfits, challenges, the bank and the store) and the settings page (sound, music, language,
// help, credits, Google Play games, version)
public class ShopSettingsTests
{
	// The tabs: the badges and rows of the sub-page (placeholder pictures, larger than the real ones) cover most of
	// each tab, so these points are the tab's edge that they leave uncovered
	static void TapTab(int tab)
	{
		// Indexed by tab: 0 is the power-ups (Magnet shows), 1 the outfits (Shop_Fish_Fry shows),
		// 2 the challenges; all three share the height 121, and an index outside 0..2 throws.
		float[] x = { -150, -40, 130 };
		Game.Tap(x[tab], 121);
		// One second lets the sub-page switch before the caller reads the screen.
		Game.Wait(1);
	}

	[Fact]
	public void ShopTabsSwitchTheSubPageAndPlayAndBackLeaveTheShop()
	{
		Game.Start();
		// Started by hand so that GetActiveChallenge(0) has a challenge whose title the third tab
		// can show.
		Challenges.instance.StartNewChallenges();

		Game.Tap("Shop");
		Assert.Equal(PageTypes.ShopPage, Game.page);
		Assert.Equal(1u, Stats.instance.shopVisits);
		Assert.True(Game.Shows("Magnet") && Game.Shows("Escape"));
		// The label is matched with its position as well, because the text x0 alone could belong
		// to either counter.
		Assert.Contains("label \"x0\" at (196, -125)", Game.Screen());

		TapTab(1);
		Assert.Contains("sprite Shop_Fish_Fry", Game.Screen());
		Assert.False(Game.Shows("Magnet"));

		TapTab(2);
		Assert.True(Game.Shows(Challenges.instance.GetActiveChallenge(0).GetTitle()) && Game.Shows("Skip"));
		Assert.DoesNotContain("sprite Shop_Fish_Fry", Game.Screen());

		TapTab(0);
		Assert.True(Game.Shows("Magnet"));

		// The magnet's item on the power-up tab (the next test checks the magnet's level after
		// tapping here); it opens a dialog with Cancel.
		Game.Tap(-81, 101);
		Assert.True(Game.Shows("Cancel"));
		// The first Back only closes the dialog, so the page is still the shop; the second Back
		// leaves for the title page.
		Game.Back();
		Assert.Equal(PageTypes.ShopPage, Game.page);
		Assert.False(Game.Shows("Cancel"));
		Game.Back();
		Assert.Equal(PageTypes.TitlePage, Game.page);
		Game.Tap("Shop");
		Game.Tap("Play");
		Assert.Equal(PageTypes.GamePage, Game.page);
	}

	[Fact]
	public void BuyingAPowerUpUpgradeRaisesItsLevelForClamsAndTooFewClamsOpenTheBank()
	{
		Game.Start();
		// 1,500 clams pay the first level at 1,000 and leave 500, too few for the next one, so one
		// balance covers both the purchase and the bank.
		Stats.instance.coinsBalance = 1500;
		Game.Tap("Shop");

		Game.Tap(-81, 101);
		Assert.True(Game.Shows("Upgrade to level 1 of 5") && Game.Shows("for 1,000 clams?"));
		Game.Tap("Buy");
		Assert.Equal(1, ShopData.instance.GetShopItem("magnet").ownCount);
		Assert.Equal(500u, Stats.instance.coinsBalance);
		// The level badge sits 34 units under the item's tap point.
		Assert.Contains("sprite Shop_Level_1 at (-81, 67)", Game.Screen());
		Assert.True(Game.Shows("x500"));

		Game.Tap(-81, 101);
		Game.Tap("Buy");
		// A refused upgrade opens the bank instead; level and balance stay as they were.
		Assert.True(Bank.instance.isBankOpen);
		Assert.True(Game.Shows("Not enough clams for this upgrade."));
		Assert.Equal(1, ShopData.instance.GetShopItem("magnet").ownCount);
		Assert.Equal(500u, Stats.instance.coinsBalance);

		Game.Back();
		Assert.False(Bank.instance.isBankOpen);
		Assert.Equal(PageTypes.ShopPage, Game.page);
		Game.Tap("Play");
		// Read after the run starts, with the magnet at level 1.
		Assert.Equal(12, Defines.MAGNET_TIME);
	}

	[Fact]
	public void BuyingAnOutfitWearsItOnTheNextRun()
	{
		Game.Start();
		Stats.instance.coinsBalance = 1500;
		Game.Tap("Shop");
		TapTab(1);

		// The cap on the outfits tab; the extra second lets its preview appear at (0, -18).
		Game.Tap(114, -18);
		Game.Wait(1);
		Assert.Contains("sprite Shop_Hat_Cap at (0, -18)", Game.Screen());
		Assert.True(Game.Shows("1,000"));
		Assert.Equal("Empty", Settings.instance.fishHat);
		// Two taps: the first Buy is on the preview, the second confirms the dialog that names the
		// price.
		Game.Tap("Buy");
		Assert.True(Game.Shows("Buy this outfit for 1,000"));
		Game.Tap("Buy");
		Assert.Equal(new[] { "Cap" }, ShopData.instance.fishItemsOwned);
		Assert.Equal("Cap", Settings.instance.fishHat);
		Assert.Equal(500u, Stats.instance.coinsBalance);
		// Once owned, the preview shows neither the price nor a Buy button.
		Assert.False(Game.Shows("1,000") || Game.Shows("Buy"));

		Game.Tap("Play");
		Assert.Equal(PageTypes.GamePage, Game.page);
		Game.Tap("OK");
		// The outfit shows on the fish once the first tutorial page's OK starts the run.
		Assert.Contains("sprite Fish_Hat_Cap", Game.Screen());
	}

	[Fact]
	public void SkippingAChallengeCostsPearlsAndTooFewPearlsOpenTheBank()
	{
		Game.Start();
		Challenges.instance.StartNewChallenges();
		Challenge challenge = Challenges.instance.GetActiveChallenge(0);
		// The skip price is the difficulty times CHALLENGE_SKIP_PRICE, cast to uint: difficulty 2
		// with a price of 10 gives 20 pearls, so the balance starts at 19, one short.
		uint price = (uint)(challenge.difficulty * Defines.CHALLENGE_SKIP_PRICE);
		Stats.instance.pearlsBalance = price - 1;
		Game.Tap("Shop");
		TapTab(2);

		Game.Tap("Skip");
		Game.Tap("Yes");
		Assert.True(Game.Shows("Not enough pearls to skip this challenge."));
		Assert.False(challenge.completed);
		// Back closes the bank and returns to the challenges tab with the same challenge still
		// open.
		Game.Back();

		Stats.instance.pearlsBalance = price;
		Game.Tap("Skip");
		Assert.True(Game.Shows("Skip challenge") && Game.Shows(price + " pearls?"));
		Game.Tap("Yes");
		Assert.True(challenge.completed);
		Assert.Equal(0u, Stats.instance.pearlsBalance);
		Assert.Equal(price, Stats.instance.pearlsSpend);
		// Paying exactly the price leaves a balance of 0, shown as x0 at this point.
		Assert.Contains("label \"x0\" at (196, -145)", Game.Screen());
		// Split yields one piece more than there are matches, so this counts the Skip buttons
		// still on the tab.
		Assert.Equal(2, Game.Screen().Split("button \"Skip\"").Length - 1);
	}

	[Fact]
	public void ABankPurchaseEndsUnpaidAndTheShopGoesOn()
	{
		Game.Start();
		Game.Tap("Shop");
		Game.Tap(-81, 101);
		Game.Tap("Buy");
		Assert.True(Bank.instance.isBankOpen);
		// The bank's five items all carry the text "-"; Game.Tap with "-" takes the first one the
		// screen describes.
		Assert.Equal(5, Game.Screen().Split("button \"-\"").Length - 1);

		Game.Tap("-");
		Assert.False(Bank.instance.isBankOpen);
		// With no succeeded purchase queued, the store reports Error, the bank closes and neither
		// clams nor the HasMadePurchase flag change.
		Assert.Equal(StoreBuyStates.Error, StoreManager.instance.storeBuyState);
		Assert.Equal(0u, Stats.instance.coinsBalance);
		Assert.Equal(0, PlayerPrefs.GetInt("HasMadePurchase", 0));
		Assert.False(Game.Shows("-"));
		Assert.True(Game.Shows("x0"));

		Game.Tap("Play");
		Assert.Equal(PageTypes.GamePage, Game.page);
	}

	[Fact]
	public void APaidClamPackAddsItsClamsAndAPaidCoinDoublerTurnsTheDoublerOn()
	{
		Game.Start();
		Game.Tap("Shop");
		Game.Tap(-81, 101);
		Game.Tap("Buy");
		// Called after the bank opens and right before the tap; it is called again before the
		// second purchase.
		GoogleIAB.succeedNextPurchase();
		Game.Tap(0, -12);	// the coin doubler, below the clam packs
		// Two seconds for the purchase to finish and its message to show.
		Game.Wait(2);
		Assert.True(Settings.instance.coinDoublerEnabled);
		Assert.Equal(1, PlayerPrefs.GetInt("HasMadePurchase", 0));
		Assert.True(Game.Shows("Your purchase was successful."));

		Game.Tap(-81, 101);
		Game.Tap("Buy");
		GoogleIAB.succeedNextPurchase();
		Game.Tap("-");	// the first clam pack
		// The first pack is expected to add 2,000 clams to the empty balance.
		Assert.Equal(2000u, Stats.instance.coinsBalance);
		Assert.True(Game.Shows("x2,000"));
	}

	[Fact]
	public void TheStoreListsItsProductsAtStartButNotAnOwnedCoinDoubler()
	{
		Game.Start();

		// Each of the nine product ids must be known to the store right after start.
		foreach (string id in new string[] { Products.coins_small, Products.coins_medium, Products.coins_big, Products.coins_huge, Products.pearls_small, Products.pearls_medium, Products.pearls_big, Products.pearls_huge, Products.coin_doubler })
		{
			Assert.NotNull(StoreManager.instance.GetProduct(id));
		}

		Settings.instance.coinDoublerEnabled = true;
		// Save writes the flag to PlayerPrefs; Restart resets static state, so an unsaved flag
		// would not reach the next start.
		Settings.instance.Save();
		Game.Restart();
		Assert.NotNull(StoreManager.instance.GetProduct(Products.coins_small));
		Assert.Null(StoreManager.instance.GetProduct(Products.coin_doubler));
	}

	[Fact]
	public void SoundAndMusicSwitchOffAndStayOffAfterARestart()
	{
		Game.Start();
		Game.Tap("Settings");
		Assert.True(AudioController.IsPlaying("Menu"));

		Game.Tap("Button_Music_On");
		// The short wait leaves any button sound still playing when it is checked, so its absence
		// means sound is off.
		Game.Tap("Button_Sound_On", 0.1f);
		Assert.False(Settings.instance.musicOn || Settings.instance.soundFxOn);
		Assert.False(AudioController.IsPlaying("Menu") || AudioController.IsPlaying("Button"));
		Assert.True(Game.Screen().Contains("button Button_Music_Off") && Game.Screen().Contains("button Button_Sound_Off"));

		// Both switches are read back from PlayerPrefs on the new start.
		Game.Restart();
		Assert.False(Settings.instance.musicOn || Settings.instance.soundFxOn);
		Assert.False(AudioController.IsPlaying("Menu"));
		Game.Tap("Settings");
		Assert.True(Game.Screen().Contains("button Button_Music_Off") && Game.Screen().Contains("button Button_Sound_Off"));

		// Switching sound back on plays the click at once, caught by the short wait.
		Game.Tap("Button_Sound_Off", 0.1f);
		Assert.True(AudioController.IsPlaying("Button"));
		Game.Tap("Button_Music_Off");
		Assert.True(AudioController.IsPlaying("Menu"));
		Assert.True(Settings.instance.musicOn && Settings.instance.soundFxOn);
	}

	// Issue 6: switching the language changes the texts that the screens show
	[Fact]
	public void SwitchingToRussianAndBackChangesTheTextsOnTheScreen()
	{
		Game.Start();
		Game.Tap("Settings");

		Game.Tap("Language");
		Assert.True(Game.Shows("English") && Game.Shows("Russian"));
		// Four seconds for the language to change and the page to show the new texts.
		Game.Tap("Russian", 4);
		Assert.Equal(PageTypes.SettingsPage, Game.page);
		Assert.Equal("Russian", Settings.instance.language);
		Assert.True(Game.Shows("Язык") && Game.Shows("Авторы"));
		Assert.False(Game.Shows("Language"));
		Game.Back();
		Assert.True(Game.Shows("Играть"));

		// Tap(string) matches the exact text on the screen, so after switching, the buttons must
		// be named in Russian.
		Game.Tap("Настройки");
		Game.Tap("Язык");
		Game.Tap("English", 4);
		Assert.Equal("English", Settings.instance.language);
		Assert.True(Game.Shows("Language") && Game.Shows("Credits"));
		Game.Back();
		Assert.True(Game.Shows("Play"));
	}

	[Fact]
	public void TheHelpButtonShowsTheTutorialPageAndOkClosesIt()
	{
		Game.Start();
		Game.Tap("Settings");

		Game.Tap("Button_Help");
		Assert.True(Game.Shows("How to play") && Game.Screen().Contains("sprite Tutorial_4"));
		Game.Tap("OK");
		Assert.False(Game.Shows("How to play"));
		// The help page does not change the tutorial's progress or the setting that shows it.
		Assert.Equal(0, Stats.instance.currentTutorialStep);
		Assert.True(Settings.instance.showTutorial);

		Game.Tap("Button_Quit");
		Assert.Equal(PageTypes.TitlePage, Game.page);
	}

	[Fact]
	public void TheCreditsCrossTheScreenFasterWhenTappedAndTheButtonsComeBack()
	{
		Game.Start();
		Game.Tap("Settings");

		Game.Tap("Credits");
		Assert.False(Game.Shows("Language"));
		// Ten seconds bring the middle of the credits onto the screen; after the tap, three more
		// are enough for them to finish and the buttons to return.
		Game.Wait(10);
		Assert.True(Game.Shows("Game design and code") && Game.Shows("Pat Stone"));
		Game.Tap(0, 0);
		Game.Wait(3);
		Assert.False(Game.Shows("Pat Stone") || Game.Shows("Thank you for playing!"));
		Assert.True(Game.Shows("Language") && Game.Shows("Credits"));

		Game.Tap("Credits");
		Assert.False(Game.Shows("Language"));
	}

	[Fact]
	public void SigningOutAndInFlipsTheButtonAndSigningOutIsKept()
	{
		Game.Start();
		Game.Tap("Settings");
		Assert.True(PlayGameServices.isSignedIn());

		Game.Tap("Sign out");
		Assert.False(PlayGameServices.isSignedIn());
		// Signing out sets disablePlayServices, which is what keeps the player signed out after
		// the restart below.
		Assert.True(Settings.instance.disablePlayServices);
		Assert.True(Game.Shows("Sign in"));
		Assert.False(Game.Shows("Sign out"));

		Game.Restart();
		Assert.False(PlayGameServices.isSignedIn());
		Game.Tap("Settings");
		Assert.True(Game.Shows("Sign in"));
		Game.Tap("Sign in");
		Assert.True(PlayGameServices.isSignedIn());
		Assert.False(Settings.instance.disablePlayServices);
		Assert.True(Game.Shows("Sign out"));
		Assert.False(Game.Shows("Sign in"));
	}

	// The leaderboard's button, with the run's score on it, is tested where a run ends (RunTests)
	[Fact]
	public void TheAchievementsButtonOpensThemInGooglePlayGames()
	{
		Game.Start();
		Game.Tap("Settings");

		// Logged captures what the tap writes to the console while it runs.
		Assert.Contains("PlayGameServices: achievements:", Game.Logged(() => Game.Tap("Button_Achievements_G+")));
	}

	[Fact]
	public void TheSettingsPageShowsTheVersionAndBackLeavesIt()
	{
		Game.Start();
		Game.Tap("Settings");

		// The version label appears only after a delay: it is absent when the page opens and shown
		// after ten seconds.
		Assert.False(Game.Shows("1.1.0"));
		Game.Wait(10);
		Assert.Contains("label \"1.1.0\" at (274, -155)", Game.Screen());

		Game.Back();
		Assert.Equal(PageTypes.TitlePage, Game.page);
	}
}
