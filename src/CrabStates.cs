/// <summary>
/// Crab states; Idle is declared first, so it is the default value zero.
/// </summary>
public enum CrabStates
{
	Idle,
	Blowing,
	Waiting,
	Delay,
}
