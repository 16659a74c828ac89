// Stand-in for UniRate (the "rate this app" prompt): there is no store page here. It keeps the prompt's texts and
// asks the game each frame whether it may prompt; the first time the answer is yes it "prompts" by writing its
// texts to the console, once.
using UnityEngine;

public class UniRate : MonoBehaviour
{
	public delegate bool ShouldUniRatePromptForRatingDelegate();
	public event ShouldUniRatePromptForRatingDelegate ShouldUniRatePromptForRating;

	public string messageTitle;
	public string message;
	public string rateButtonLabel;
	public string cancelButtonLabel;
	public string remindButtonLabel;

	static UniRate _instance;
	bool _prompted;

	public static UniRate Instance
	{
		get
		{
			if (!_instance) _instance = new GameObject("UniRate").AddComponent<UniRate>();
			return _instance;
		}
	}

	void Update()
	{
		if (_prompted || ShouldUniRatePromptForRating == null || !ShouldUniRatePromptForRating()) return;
		_prompted = true;
		Debug.Log("UniRate: " + messageTitle + ": " + message + " [" + rateButtonLabel + "] [" + remindButtonLabel + "] [" + cancelButtonLabel + "]");
	}
}
