/// <summary>
/// Shark states, from Waiting and Pursuit through Eating to Fighting and Knocked_Out.
/// </summary>
public enum SharkStates
{
	Waiting,
	Pursuit,
	Chase,
	Last_Chance,
	Eating,
	Done,
	Fighting,
	Knocked_Out,
}
