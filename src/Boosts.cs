/*
 * Holds the boost catalogue as a lazily created singleton, stored as JSON in PlayerPrefs. The
 * constructor lists each boost with its price and the player levels that unlock its powers.
 * Lookups go by id, by list index or by unlock level. Load and Reset swap in a new singleton
 * rather than changing the instance they are called on.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Boosts
{
	private const string _key = "Boosts";
	private static Boosts _instance;

	public List<Boost> boosts = new List<Boost>();

	public Boosts()
	{
		// The trailing numbers are unlock levels. extra_coins unlocks at level 1 and gains powers
		// at 6 and 12, so its maxPower is 3, while space_start has only level 9.
		AddBoost(BoostIds.extra_coins, "Boost_Badge_Extra_Coins", 200, 1, 6, 12);
		AddBoost(BoostIds.shark_time, "Boost_Badge_Shark_Time", 300, 2, 8, 15);
		AddBoost(BoostIds.head_start, "Boost_Badge_Head_Start", 400, 4, 10, 18);
		AddBoost(BoostIds.turbo_power_ups, "Boost_Badge_Turbo_Power_Ups", 300, 5, 14);
		AddBoost(BoostIds.shark_distance, "Boost_Badge_Shark_Distance", 250, 7, 13, 20);
		AddBoost(BoostIds.space_start, "Boost_Badge_Space_Start", 750, 9);
	}

	// One unlock level per power; texts BOOST_<ID> and BOOST_<ID>_DESCRIPTION_<power>, badges element_<power>
	private void AddBoost(string boostId, string element, int price, params int[] unlocksAtLevel)
	{
		Boost boost = new Boost();
		boost.boostId = boostId;
		boost.name = "BOOST_" + boostId.ToUpper();
		boost.element = element;
		boost.price = price;
		// Boost's unlocksAtLevel and descriptions arrays must hold at least this many entries.
		boost.maxPower = unlocksAtLevel.Length;
		for (int i = 0; i < unlocksAtLevel.Length; i++)
		{
			boost.unlocksAtLevel[i] = unlocksAtLevel[i];
			boost.descriptions[i] = boost.name + "_DESCRIPTION_" + i;
		}
		boosts.Add(boost);
	}

	public Boost GetBoost(string boostId)
	{
		foreach (Boost boost in boosts)
		{
			if (boost.boostId == boostId)
			{
				return boost;
			}
		}
		return null;
	}

	public Boost GetBoost(int idx)
	{
		return boosts[idx];
	}

	public int GetBoostCount()
	{
		return boosts.Count;
	}

	public int CountUnlockedBoosts()
	{
		int count = 0;
		foreach (Boost boost in boosts)
		{
			if (boost.unlocked)
			{
				count++;
			}
		}
		return count;
	}

	// The boost that unlocks (or gains a power) at this level, or null
	public Boost GetUnlockedBoostForLevel(int level)
	{
		// The first match in list order wins. The levels given in the constructor don't repeat
		// across boosts, so level 13 gives shark_distance and level 3 gives null.
		foreach (Boost boost in boosts)
		{
			for (int i = 0; i < boost.maxPower; i++)
			{
				if (boost.unlocksAtLevel[i] == level)
				{
					return boost;
				}
			}
		}
		return null;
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
			// With no saved key, the current singleton stays as it is.
			_instance = JsonReader.Deserialize<Boosts>(PlayerPrefs.GetString(_key));
		}
	}

	public void Reset()
	{
		_instance = new Boosts();
		_instance.Save();
	}

	public static Boosts instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Boosts();
			}
			return _instance;
		}
	}
}
