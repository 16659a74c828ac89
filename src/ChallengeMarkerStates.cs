/// <summary>
/// Marker states declared as empty idle, filling, bump, then full idle.
/// </summary>
public enum ChallengeMarkerStates
{
	Idle_Empty,
	Filling,
	Bump,
	Idle_Full,
}
