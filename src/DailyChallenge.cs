using System;
using System.Globalization;
using JsonFx.Json;
using UnityEngine;

// Each day (the time server's day) hides bottles at distances ahead; finding them all gives a reward
public class DailyChallenge
{
	public static string timeServerUrl = "http://localhost:8765/";	// answers GET with the date as yyyy-MM-dd

	public const int NR_OF_BOTTLES = 3;
	private const string _key = "DailyChallenge";
	private static DailyChallenge _instance;

	public DailyChallengeState state = DailyChallengeState.Idle;
	public DateTime challengeDate;								// the day of the current challenge
	public float[] bottleDistances = new float[NR_OF_BOTTLES];	// meters, ascending
	public bool[] bottlesFound = new bool[NR_OF_BOTTLES];
	public DailyChallengeRewardData reward;						// the last reward, dated with its day

	private DailyChallengeRemoteTimeState _syncState = DailyChallengeRemoteTimeState.Idle;
	private DateTime _serverTime;

	public void RefreshRemoteTime()
	{
		_syncState = DailyChallengeRemoteTimeState.Loading;
		FishMain.instance.LoadURL(timeServerUrl, HandleTimeLoaded, HandleTimeFailed);
	}

	private void HandleTimeLoaded(string text)
	{
		if (DateTime.TryParseExact(text.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _serverTime))
		{
			_syncState = DailyChallengeRemoteTimeState.Succes;
			CheckDay();
		}
		else
		{
			_syncState = DailyChallengeRemoteTimeState.Error;
		}
	}

	private void HandleTimeFailed(string error)
	{
		_syncState = DailyChallengeRemoteTimeState.Error;
	}

	// Between refreshes the server's time runs on with the game's clock
	public void Update(float time)
	{
		if (_syncState == DailyChallengeRemoteTimeState.Succes)
		{
			_serverTime = _serverTime.AddSeconds(time);
			CheckDay();
		}
	}

	private void CheckDay()
	{
		if (_serverTime.Date != challengeDate)
		{
			challengeDate = _serverTime.Date;
			for (int i = 0; i < NR_OF_BOTTLES; i++)
			{
				bottleDistances[i] = NMRandom.Range(100f + i * 350f, 300f + i * 450f);
				bottlesFound[i] = false;
			}
			state = DailyChallengeState.Challenge_Active;
			Save();
		}
	}

	// The next bottle not found yet that lies ahead of offsetX (field pixels), or null
	public DailyChallengeBottleData GetNextBottle(float offsetX)
	{
		if (state != DailyChallengeState.Challenge_Active)
		{
			return null;
		}
		for (int i = 0; i < NR_OF_BOTTLES; i++)
		{
			if (!bottlesFound[i] && bottleDistances[i] * Defines.METER > offsetX)
			{
				DailyChallengeBottleData data = new DailyChallengeBottleData();
				data.idx = i;
				data.distance = bottleDistances[i];
				return data;
			}
		}
		return null;
	}

	public void BottleFound(int idx)
	{
		if (state != DailyChallengeState.Challenge_Active)
		{
			return;
		}
		bottlesFound[idx] = true;
		if (Array.IndexOf(bottlesFound, false) < 0)
		{
			state = DailyChallengeState.Challenge_Done;
			GiveReward();
		}
	}

	// Every reward type is as likely: clams 500, pearls 3, their jackpots 5,000 and 25, or 3 free uses of a boost
	private void GiveReward()
	{
		reward = new DailyChallengeRewardData();
		reward.type = (DailyRewardTypes)NMRandom.Int(Enum.GetValues(typeof(DailyRewardTypes)).Length);
		reward.date = challengeDate;

		switch (reward.type)
		{
		case DailyRewardTypes.Coins:			Stats.instance.coinsBalance += 500; break;
		case DailyRewardTypes.Pearls:			Stats.instance.pearlsBalance += 3; break;
		case DailyRewardTypes.Coins_Jackpot:	Stats.instance.coinsBalance += 5000; break;
		case DailyRewardTypes.Pearls_Jackpot:	Stats.instance.pearlsBalance += 25; break;
		default:
			// Boost_Extra_Coins -> extra_coins
			Boosts.instance.GetBoost(reward.type.ToString().Substring("Boost_".Length).ToLower()).freeAvailableAmount += 3;
			Boosts.instance.Save();
			break;
		}
		Stats.instance.Save();
		Save();
	}

	public DailyChallengeRemoteTimeState syncState
	{
		get { return _syncState; }
	}

	public void Save()
	{
		PlayerPrefs.SetString(_key, JsonWriter.Serialize(this, new DateTimeConverter()));
		PlayerPrefs.Save();
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey(_key))
		{
			_instance = JsonReader.Deserialize<DailyChallenge>(PlayerPrefs.GetString(_key), new DateTimeConverter());
		}
	}

	public static DailyChallenge instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DailyChallenge();
			}
			return _instance;
		}
	}
}
