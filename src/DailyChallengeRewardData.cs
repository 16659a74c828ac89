/// <summary>
/// Pairs a DailyRewardTypes value with a DateTime as plain data.
/// </summary>
public class DailyChallengeRewardData {
	public DailyRewardTypes type;
	public System.DateTime date;
}
