/// <summary>
/// Score loading stages: LocalScore, GlobalScores, FriendsScores, then Done or Error.
/// </summary>
public enum ScoreLoadStates
{
	None,
	LocalScore,
	GlobalScores,
	FriendsScores,
	Done,
	Error,
}
