/*
 * Tracks achievement progress on the device and reports any gains to ScoresAndAchievementsManager.
 * Check first recounts the shop through CountShop. It then lets UpdateValues read each
 * achievement's current and needed values from Stats or from those counts, and reports every
 * percentage that has risen. The Rocket achievement gets no value in UpdateValues; CheckRocket
 * sets it directly and then runs Check. Progress is saved as JSON in PlayerPrefs after any report,
 * and a single shared instance is reached through the static instance property, which Load and
 * Reset can replace.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class LocalAchievements
{
	/// <summary>
	/// PlayerPrefs key that holds the serialized object for Save and Load.
	/// </summary>
	private const string _key = "LocalAchievements";
	private static LocalAchievements _instance;

	/// <summary>
	/// CheckRocket indexes this list by the enum's numeric value, so that works only while the
	/// Achievements values run from zero without gaps.
	/// </summary>
	public List<Achievement> achievements = new List<Achievement>();	// one per Achievements value, in its order
	/// <summary>
	/// Shop tallies written by CountShop and read by UpdateValues; they are current only right
	/// after CountShop runs, as it does at the start of each Check.
	/// </summary>
	private uint _mostUpgrades, _upgradesOwned, _upgradesForSale;
	private uint _themesOwned, _itemsOwned, _hatsOwned, _outfitsForSale;

	public LocalAchievements()
	{
		foreach (Achievements achievementId in Enum.GetValues(typeof(Achievements)))
		{
			Achievement achievement = new Achievement();
			achievement.achievementId = achievementId;
			// A placeholder of 1 that UpdateValues overwrites for each achievement it handles;
			// Rocket is not handled there, so it keeps this 1 and CheckRocket's value of 1 meets
			// it.
			achievement.valueNeeded = 1;
			achievements.Add(achievement);
		}
	}

	private void UpdateValues(Achievement achievement)
	{
		Stats stats = Stats.instance;
		switch (achievement.achievementId)
		{
		case Achievements.Small_Beginnings:	SetValues(achievement, stats.challengesCompleted, 1); break;
		case Achievements.Educated:			SetValues(achievement, (uint)stats.currentTutorialStep, 4); break;
		case Achievements.Play_100_Games:	SetValues(achievement, stats.gamesPlayed, 100); break;
		case Achievements.Play_1000_Games:	SetValues(achievement, stats.gamesPlayed, 1000); break;
		case Achievements.Swim_10k:			SetValues(achievement, stats.distanceSwimTotal, 10000); break;
		case Achievements.Fly_10k:			SetValues(achievement, stats.distanceFlyTotal, 10000); break;
		case Achievements.Float_10k:		SetValues(achievement, stats.distanceFloatTotal, 10000); break;
		case Achievements.Pro:				SetValues(achievement, stats.distanceRecord, 1000); break;
		case Achievements.Master:			SetValues(achievement, stats.distanceRecord, 2500); break;
		case Achievements.Six_Figures:		SetValues(achievement, stats.coinsTotal, 100000); break;
		case Achievements.Space_Pop:		SetValues(achievement, stats.bubbleSpacePopsTotal, 100); break;
		case Achievements.Turtles:			SetValues(achievement, stats.turtleHitTotal, 50); break;
		case Achievements.Squids:			SetValues(achievement, stats.squidsScaredTotal, 50); break;
		// Adds one to level before comparing; with stats.level at 9 the value is 10, which meets
		// the 10 needed.
		case Achievements.Level_10:			SetValues(achievement, (uint)stats.level + 1, 10); break;

		case Achievements.Max_Powerup:		SetValues(achievement, _mostUpgrades, 5); break;
		// The target is the sum of availableCount over every upgrade id, so this is met only when
		// owned upgrades reach that total.
		case Achievements.Max_All_Powerups:	SetValues(achievement, _upgradesOwned, _upgradesForSale); break;
		case Achievements.Suit_Up:			SetValues(achievement, _themesOwned, 1); break;
		case Achievements.Hat_Trick:		SetValues(achievement, _hatsOwned, 3); break;
		// Owned outfits of all three kinds are compared with the number of priced outfits counted
		// in CountShop.
		case Achievements.Wardrobe:			SetValues(achievement, _themesOwned + _itemsOwned + _hatsOwned, _outfitsForSale); break;
		// Rocket: set by CheckRocket
		}
	}

	private void SetValues(Achievement achievement, uint valueCurrent, uint valueNeeded)
	{
		achievement.valueCurrent = valueCurrent;
		achievement.valueNeeded = valueNeeded;
	}

	// Counts the shop's upgrades (those that the shop offers) and the outfits for sale (the free defaults left out)
	private void CountShop()
	{
		// Which upgrade ids count depends on Defines.FREEMIUM; each id must resolve through
		// GetShopItem, because item is used with no null check.
		string[] ids = Defines.FREEMIUM ?
			new string[] { "magnet", "coin_bonus", "boost", "shield", "spawn_rate", "escape" } :
			new string[] { "magnet", "coin_bonus", "boost", "shield", "shark", "coins", "head_start", "escape" };
		// All tallies are zeroed before each count, so repeated Checks never add to the previous
		// totals.
		_mostUpgrades = _upgradesOwned = _upgradesForSale = 0;
		foreach (string id in ids)
		{
			ShopItem item = ShopData.instance.GetShopItem(id);
			// _mostUpgrades is the highest ownCount of any single upgrade; with ownCounts 2, 5 and
			// 0 it becomes 5 while _upgradesOwned becomes 7.
			_mostUpgrades = Math.Max(_mostUpgrades, (uint)item.ownCount);
			_upgradesOwned += (uint)item.ownCount;
			_upgradesForSale += (uint)item.availableCount;
		}

		_themesOwned = _itemsOwned = _hatsOwned = _outfitsForSale = 0;
		for (int i = 0; i < FishThemes.instance.Count; i++)
		{
			// Only priced outfits count as for sale, but ownership is counted for every outfit.
			if (FishThemes.instance.GetTheme(i).price > 0) _outfitsForSale++;
			if (ShopData.instance.ownsFishItem(FishThemes.instance.GetTheme(i).name)) _themesOwned++;
		}
		for (int i = 0; i < FishItems.instance.Count; i++)
		{
			if (FishItems.instance.GetItem(i).price > 0) _outfitsForSale++;
			if (ShopData.instance.ownsFishItem(FishItems.instance.GetItem(i).name)) _itemsOwned++;
		}
		for (int i = 0; i < FishHats.instance.Count; i++)
		{
			if (FishHats.instance.GetHat(i).price > 0) _outfitsForSale++;
			if (ShopData.instance.ownsFishItem(FishHats.instance.GetHat(i).name)) _hatsOwned++;
		}
	}

	// Reports the progress that went up since the last report (all progress when forced, as at startup)
	public void Check(bool force)
	{
		bool reported = false;
		CountShop();
		foreach (Achievement achievement in achievements)
		{
			UpdateValues(achievement);
			float percentage = achievement.CalcPercentage();
			// A report is sent only when progress rose above the last reported value; force also
			// resends any progress above zero, even if unchanged.
			if (percentage > achievement.percentageReported || (force && percentage > 0f))
			{
				ScoresAndAchievementsManager.instance.ReportAchievement(achievement.achievementId, percentage);
				// Remembering the reported value stops the same percentage from being sent again
				// on later Checks.
				achievement.percentageReported = percentage;
				reported = true;
			}
		}
		// Saving only after a report avoids writing PlayerPrefs on Checks that changed nothing.
		if (reported)
		{
			Save();
		}
	}

	// spaceStart: how many of the space start and head start boosts this game began with; both make a rocket
	public void CheckRocket(uint spaceStart)
	{
		// A value below 2 does nothing; the Rocket is set only when both boosts were present.
		if (spaceStart >= 2)
		{
			achievements[(int)Achievements.Rocket].valueCurrent = 1;
			Check(false);
		}
	}

	private void Save()
	{
		// JsonWriter serializes this object, and Load reads it back into a new LocalAchievements.
		PlayerPrefs.SetString(_key, JsonWriter.Serialize(this));
		PlayerPrefs.Save();
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey(_key))
		{
			// Load replaces the shared instance rather than filling this object, so callers must
			// go through instance again afterwards.
			_instance = JsonReader.Deserialize<LocalAchievements>(PlayerPrefs.GetString(_key));
		}
	}

	public void Reset()
	{
		// The fresh object is saved at once, so a later Load also starts from zero progress.
		_instance = new LocalAchievements();
		_instance.Save();
	}

	public static LocalAchievements instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LocalAchievements();
			}
			return _instance;
		}
	}
}
