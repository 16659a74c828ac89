/// <summary>
/// Social posting stages: Delay, Waiting_For_Screenshot, Posting, then Done.
/// </summary>
public enum SocialManagerStates
{
	Idle,
	Delay,
	Waiting_For_Screenshot,
	Posting,
	Done
}
