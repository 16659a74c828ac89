/// <summary>
/// Three coin states; CoinState_Normal is zero, so it is the enum's default value.
/// </summary>
public enum CoinStates
{
	CoinState_Normal,
	CoinState_Attracting,
	CoinState_Collecting,
}
