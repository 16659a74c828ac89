/// <summary>
/// Reward kinds: coins, pearls, a jackpot of each, and six boost types.
/// </summary>
public enum DailyRewardTypes
{
	Coins,
	Pearls,
	Coins_Jackpot,
	Pearls_Jackpot,
	Boost_Extra_Coins,
	Boost_Shark_Time,
	Boost_Head_Start,
	Boost_Turbo_Power_Ups,
	Boost_Shark_Distance,
	Boost_Space_Start,
}
