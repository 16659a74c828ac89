/// <summary>
/// Progress is the current game's distance as long as no coin has been collected this game, and
/// drops to zero as soon as one is.
/// </summary>
public class Clams3ChallengeStrategy : IChallengeStrategy
{
    public void StartChallenge(Challenge challenge)
    {
        challenge.valueStart = 0u;
    }

    public void UpdateChallenge(Challenge challenge)
    {
        if (Stats.instance.coinsGame <= 0)
        {
            challenge.valueCurrent = Stats.instance.distanceGame;
        }
        else
        {
            challenge.valueCurrent = 0u;
        }
    }
}
