/// <summary>
/// Progress is coin groups collected across games since the start, using the
/// coinGroupsCollectedTotal at start as baseline.
/// </summary>
public class Clams4ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = Stats.instance.coinGroupsCollectedTotal;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.coinGroupsCollectedTotal;
    }
}
