/// <summary>
/// Store loading status: None, Loading, Done or Error.
/// </summary>
public enum StoreLoadStates
{
	None,
	Loading,
	Done,
	Error
}
