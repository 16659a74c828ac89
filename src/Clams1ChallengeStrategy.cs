/// <summary>
/// Progress is coins gained since the challenge started, using the lifetime coinsTotal at start as
/// baseline.
/// </summary>
public class Clams1ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = Stats.instance.coinsTotal;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.coinsTotal;
    }
}
