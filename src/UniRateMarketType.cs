/// <summary>
/// Two app markets to choose between: GooglePlay or AmazonAppstore.
/// </summary>
public enum UniRateMarketType
{
	GooglePlay, AmazonAppstore
}
