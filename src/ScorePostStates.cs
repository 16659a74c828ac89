/// <summary>
/// Score posting status: None, Posting, Done or Error.
/// </summary>
public enum ScorePostStates
{
	None,
	Posting,
	Done,
	Error
}
