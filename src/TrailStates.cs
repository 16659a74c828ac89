public enum TrailStates
{
	TrailState_Normal,
	TrailState_Removing,
	TrailState_Obsolete,
}
