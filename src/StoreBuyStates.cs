/// <summary>
/// Purchase status values, with Cancel kept distinct from Error.
/// </summary>
public enum StoreBuyStates
{
	None,
	Buying,
	Done,
	Cancel,
	Error
}
