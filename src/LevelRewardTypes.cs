/// <summary>
/// Level reward kinds: Coins or a Boost.
/// </summary>
public enum LevelRewardTypes
{
	Coins,
	Boost
}
