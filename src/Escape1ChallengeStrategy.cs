/// <summary>
/// Counts escapes used during a challenge; both the starting value and the current value read the
/// lifetime escape total.
/// </summary>
public class Escape1ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = Stats.instance.escapesUsedTotal;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        challenge.valueCurrent = Stats.instance.escapesUsedTotal;
    }
}
