/// <summary>
/// Progress marker states, declared from Normal through Show to Disappearing.
/// </summary>
public enum ProgressMarkerStates
{
	Normal,
	MoveToCenter,
	Show,
	Disappearing,
}
