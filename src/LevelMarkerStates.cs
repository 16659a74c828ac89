/// <summary>
/// Level marker states, declared from Collecting through ShowReward to MoveToBottom.
/// </summary>
public enum LevelMarkerStates
{
	Collecting,
	Delay,
	Shake,
	MoveToCenter,
	Bump,
	ShowReward,
	Wait,
	MoveToBottom,
}
