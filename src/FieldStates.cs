/// <summary>
/// Field states: Playing, Paused, Game_Over; Playing is zero, the default value.
/// </summary>
public enum FieldStates
{
	Playing,
	Paused,
	Game_Over
}
