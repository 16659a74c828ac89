/// <summary>
/// Remote time loading status: Idle, Loading, then Succes or Error.
/// </summary>
public enum DailyChallengeRemoteTimeState
{
	Idle,
	Loading,
	Succes,
	Error,
}
