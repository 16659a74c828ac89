/// <summary>
/// Challenge status: Idle, Challenge_Active or Challenge_Done, with Idle as value zero.
/// </summary>
public enum DailyChallengeState
{
	Idle,
	Challenge_Active,
	Challenge_Done,
}
