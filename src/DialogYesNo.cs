/// <summary>
/// Yes/No question with labels set by the caller; dismissing it gives "No".
/// </summary>
public class DialogYesNo : Dialog
{
	public DialogYesNo(string header, string text, string yesText, string noText) : base(header, text)
	{
		_cancelData = "No";

		AddButton(Effects.CreateSmallButton("Button_Green_Small", yesText), "Yes");
		AddButton(Effects.CreateSmallButton("Button_Red_Small", noText), "No");
	}
}
