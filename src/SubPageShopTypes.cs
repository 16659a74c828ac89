/// <summary>
/// Shop sub pages: Powerups, Fish and Challenges.
/// </summary>
public enum SubPageShopTypes
{
	Powerups,
	Fish,
	Challenges
}
