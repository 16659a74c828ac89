/// <summary>
/// Swordfish states: Warning is zero, followed by Normal and Touched.
/// </summary>
public enum SwordfishStates
{
	Warning,
	Normal,
	Touched
}
