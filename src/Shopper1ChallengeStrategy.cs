/// <summary>
/// Progress is coins spent since the challenge started, using the lifetime coinsSpend value at
/// start as baseline.
/// </summary>
public class Shopper1ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = Stats.instance.coinsSpend;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.coinsSpend;
    }
}
