/// <summary>
/// Fish states, declared from Idle through swimming, flight, being eaten and UFO to Demo.
/// </summary>
public enum FishStates
{
	Idle,
	Swiming,
	Boost,
	Flying,
	Floating,
	Eaten,
	Boarding_Ufo,
	In_Ufo,
    Demo,
}
