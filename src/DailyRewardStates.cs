/// <summary>
/// Daily reward animation states, declared from Idle and Appearing through to Reward.
/// </summary>
public enum DailyRewardStates
{
	Idle,
	Appearing,
	Waiting,
	Shaking,
	Popping,
	Reward,
}
