/*
 * Builds the question for skipping one active challenge and quotes its price as difficulty times
 * CHALLENGE_SKIP_PRICE. It returns only YES or NO, and challengeIdx tells the caller which
 * challenge was meant.
 */
using System;

// Asks whether to skip a challenge for pearls; the caller pays and clears it
public class DialogChallengeSkip : Dialog
{
	private int _challengeIdx;

	public DialogChallengeSkip(int idx) : base(TextManager.GetInstance().GetText("CHALLENGE_SKIP_HEADER"), GetText(idx))
	{
		_challengeIdx = idx;
		// Dismissing the dialog returns the same "NO" as the red button.
		_cancelData = "NO";

		AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("YES")), "YES");
		AddButton(Effects.CreateSmallButton("Button_Red_Small", TextManager.GetInstance().GetText("NO")), "NO");
	}

	private static string GetText(int idx)
	{
		Challenge challenge = Challenges.instance.GetActiveChallenge(idx);
		return String.Format(TextManager.GetInstance().GetText("CHALLENGE_SKIP_TEXT"), challenge.GetTitle(), challenge.difficulty * Defines.CHALLENGE_SKIP_PRICE);
	}

	public int challengeIdx
	{
		get { return _challengeIdx; }
	}
}
