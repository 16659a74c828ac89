/// <summary>
/// Octopus has exactly two states, Up and Down.
/// </summary>
public enum OctopusStates
{
	Up,
	Down
}
