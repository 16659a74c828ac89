// Steps 0 to 3 are shown in the game, 4 is the help from the settings, 5 the first hyperspace
public class DialogTutorial : Dialog
{
	private int _step;

	public DialogTutorial(int step) : base(TextManager.GetInstance().GetText("TUTORIAL_HEADER"), TextManager.GetInstance().GetText("TUTORIAL_" + step))
	{
		_step = step;

		AddContent(new FSprite("Tutorial_" + step));
		AddButton(Effects.CreateSmallButton("Button_Green_Small", TextManager.GetInstance().GetText("OK")), "Ok");
	}

	protected override void HandleClosing()
	{
		if (_step < 4)
		{
			Stats.instance.currentTutorialStep = _step + 1;
			Stats.instance.Save();

			if (Stats.instance.currentTutorialStep == 4)
			{
				Settings.instance.showTutorial = false;
				Settings.instance.Save();
			}
		}
	}
}
