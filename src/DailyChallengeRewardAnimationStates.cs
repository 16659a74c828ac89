/// <summary>
/// Reward animation steps declared from Idle through header, bottles and text to Done.
/// </summary>
public enum DailyChallengeRewardAnimationStates
{
	Idle,
	Show_Header,
	Show_Bottles,
	Show_Text,
	Wait,
	Removing,
	Done,
}
