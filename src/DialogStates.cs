/// <summary>
/// Dialog lifecycle states; Opening is zero, the default for a new value.
/// </summary>
public enum DialogStates
{
	Opening,
	Idle,
	Closing
}
