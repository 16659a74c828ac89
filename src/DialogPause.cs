/// <summary>
/// Two choices, "resume" and "quit"; dismissing the dialog gives "resume", the same as the green
/// button.
/// </summary>
public class DialogPause : Dialog
{
	public DialogPause() : base(TextManager.GetInstance().GetText("PAUSE_HEADER"), string.Empty)
	{
		_cancelData = "resume";

		AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("PAUSE_RESUME")), "resume");
		AddButton(Effects.CreateSmallButton("Button_Red_Small", TextManager.GetInstance().GetText("PAUSE_QUIT")), "quit");
	}
}
