/// <summary>
/// Purchase restore status: None, Restoring, Done or Error.
/// </summary>
public enum StoreRestoreStates
{
	None,
	Restoring,
	Done,
	Error
}
