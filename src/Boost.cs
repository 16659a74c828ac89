/*
 * String ids for boosts, plus a boost record. The record's power tier and unlocked state come from
 * comparing the player's current Stats level with the unlock level of each tier. Its active state
 * comes from the Settings list of active boost ids.
 */
using System;
using System.Linq;

public class BoostIds
{
    public const string extra_coins = "extra_coins";
    public const string shark_time = "shark_time";
    public const string head_start = "head_start";
    public const string turbo_power_ups = "turbo_power_ups";
    public const string shark_distance = "shark_distance";
    public const string space_start = "space_start";
}

public class Boost
{
    public string boostId;
    public string element;
    public string name;
    public int price;
    public string[] descriptions = new string[3];
    /// <summary>
    /// Unlock level for each tier; power reads entries 0 to maxPower - 1, so maxPower must not
    /// exceed 3.
    /// </summary>
    public int[] unlocksAtLevel = new int[3];
    private bool _active;
    public int freeAvailableAmount;
    public int maxPower;

    public int power
    {
        get
        {
            // Scans tiers from the highest down and returns the first whose unlock level is
            // reached; e.g. maxPower 3 with unlocks {1,5,10} at level 7 returns 1, and below level
            // 1 it returns -1.
            for (int i = maxPower - 1; i >= 0; i--)
            {
                if (Stats.instance.level >= unlocksAtLevel[i])
                {
                    return i;
                }
            }
            return -1;
        }
    }

    public bool unlocked
    {
        get
        {
            return Stats.instance.level >= unlocksAtLevel[0];
        }
    }

    public bool active
    {
        get
        {
            return Settings.instance.activeBoosts.Contains(boostId);
        }
    }
}
