/// <summary>
/// Progress is the growth of Stats coinsHyperSpaceTotal since the challenge started, using its
/// value at start as baseline.
/// </summary>
public class Clams8ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = Stats.instance.coinsHyperSpaceTotal;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.coinsHyperSpaceTotal;
    }
}
