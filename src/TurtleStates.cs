/// <summary>
/// Turtle states: Normal, Shaking and Dropping, with Normal as zero.
/// </summary>
public enum TurtleStates
{
	Normal,
	Shaking,
	Dropping,
}
