/// <summary>
/// Trail states: TrailState_Default, TrailState_Removing, then TrailState_Obsolete.
/// </summary>
public enum TrailStates
{
	TrailState_Default,
	TrailState_Removing,
	TrailState_Obsolete,
}
