/// <summary>
/// One button whose data is "Ok", labelled with the localised OK text.
/// </summary>
public class DialogOk : Dialog
{
	public DialogOk(string header, string text) : base(header, text)
	{
		AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("OK")), "Ok");
	}
}
