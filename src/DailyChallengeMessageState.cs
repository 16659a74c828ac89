/// <summary>
/// Message lifecycle states: Idle, Opening, Open and Closing, with Idle as zero.
/// </summary>
public enum DailyChallengeMessageState
{
	Idle,
	Opening,
	Open,
	Closing,
}
