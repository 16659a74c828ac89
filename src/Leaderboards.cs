/// <summary>
/// Leaderboard ids; Best_Distance is the only entry, with value zero.
/// </summary>
public enum Leaderboards							///! SERIALIZE
{
	Best_Distance,
}
