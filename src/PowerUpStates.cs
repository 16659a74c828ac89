public enum PowerUpStates
{
	Normal,
	Collecting,
}
