using UnityEngine;
using Xunit;

// The app: its start, its title page, and what it keeps between starts
public class AppTests
{
	[Fact]
	public void StartLoadsAndShowsTheTitlePage()
	{
		Game.Start();

		Assert.Equal(PageTypes.TitlePage, Game.page);
		Assert.True(Game.Shows("Play") && Game.Shows("Shop") && Game.Shows("Settings"));
		Assert.Equal(16, PlayerPrefs.GetInt("Last_version_played", 0));
	}

	[Fact]
	public void TitlePageLeadsToTheShopTheSettingsAndTheGame()
	{
		Game.Start();

		Game.Tap("Shop");
		Assert.Equal(PageTypes.ShopPage, Game.page);
		Game.Back();
		Assert.Equal(PageTypes.TitlePage, Game.page);
		Game.Tap("Settings");
		Assert.Equal(PageTypes.SettingsPage, Game.page);
		Game.Tap("Button_Quit");
		Assert.Equal(PageTypes.TitlePage, Game.page);
		Game.Tap("Play");
		Assert.Equal(PageTypes.GamePage, Game.page);
	}

	[Fact]
	public void ClamsAndSettingsAreSavedOnPauseAndQuitAndComeBackOnANewStart()
	{
		Game.Start();
		Stats.instance.coinsBalance = 500;
		Settings.instance.musicOn = false;
		Engine.Pause(true);
		Stats.instance.coinsBalance = 700;
		Engine.Quit();

		Game.Restart();

		Assert.Equal(700u, Stats.instance.coinsBalance);
		Assert.False(Settings.instance.musicOn);
		Assert.Equal(2, PlayerPrefs.GetInt("NrOfSessions", 0));
		Assert.Contains("label \"x700\"", Game.Screen());
	}
}
