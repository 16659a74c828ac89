/*
 * Builds the title screen: a water background, the logo and a row of three buttons for play, shop
 * and settings. Start loads the settings and shop atlas and Destroy unloads it, so the two must
 * stay paired. Button releases go to HandleButtonRelease, which switches pages through FishMain.
 * Escape only closes open bank dialogs and never leaves this page.
 */
using UnityEngine;

public class PageTitle : Page
{
	private WaterBackground _background;

	private FSpacer _buttonContainer;

	private FButton _buttonPlay;
	private FButton _buttonShop;
	private FButton _buttonSettings;

	public PageTitle() : base(PageTypes.TitlePage)
	{
	}

	public override void Start()
	{
		Futile.atlasManager.LoadAtlas("Atlases/Page_Settings_Shop");

		_background = new WaterBackground();
		AddChild(_background);

		_bottomY = -Futile.screen.halfHeight;
		// The page's vertical range follows the background, which starts at the bottom of the
		// screen.
		_topY = _bottomY + _background.height;

		FSprite logo = new FSprite("Title_Logo");
		logo.y = Futile.screen.halfHeight * 0.4f;
		AddChild(logo);

		_buttonContainer = new FSpacer(FSpacerType.Horizontal, false);
		_buttonContainer.spacing = Defines.BUTTON_SPACING;
		AddChild(_buttonContainer);

		_buttonPlay = Effects.CreateBigButton("Button_Green", TextManager.GetInstance().GetText("STORE_PLAY_GAME"));
		_buttonContainer.AddChild(_buttonPlay);

		_buttonShop = Effects.CreateBigButton("Button_Blue", TextManager.GetInstance().GetText("SHOP"));
		_buttonContainer.AddChild(_buttonShop);

		_buttonSettings = Effects.CreateBigButton("Button_Blue", TextManager.GetInstance().GetText("SETTINGS"));
		_buttonContainer.AddChild(_buttonSettings);

		// Places the button row so that its buttons sit just above the bottom edge, with two
		// spacings of margin.
		_buttonContainer.y = -Futile.screen.halfHeight + _buttonPlay.sprite.height * 0.5f + Defines.GUI_SPACING * 2;

		StartListening();

		base.Start();
	}

	public override void Begin()
	{
		// The bank shows in the upper right while this page is open.
		Bank.instance.position = BankPositions.Upper_Right;
		Bank.instance.Show(false);

		base.Begin();
	}

	public override void Destroy()
	{
		// Handlers are removed before the page goes, so the released buttons no longer call this
		// page.
		StopListening();

		Futile.atlasManager.UnloadAtlas("Atlases/Page_Settings_Shop");

		base.Destroy();
	}

	private void StartListening()
	{
		_buttonPlay.SignalRelease += HandleButtonRelease;
		_buttonShop.SignalRelease += HandleButtonRelease;
		_buttonSettings.SignalRelease += HandleButtonRelease;
	}

	private void StopListening()
	{
		_buttonPlay.SignalRelease -= HandleButtonRelease;
		_buttonShop.SignalRelease -= HandleButtonRelease;
		_buttonSettings.SignalRelease -= HandleButtonRelease;
	}

	private void HandleButtonRelease(FButton button)
	{
		if (button == _buttonPlay)
		{
			FishMain.instance.GoToPage(PageTypes.GamePage);
		}
		else if (button == _buttonShop)
		{
			FishMain.instance.GoToPage(PageTypes.ShopPage);
		}
		else if (button == _buttonSettings)
		{
			FishMain.instance.GoToPage(PageTypes.SettingsPage);
		}
	}

	public override void HandleUpdate()
	{
		if (Input.GetKeyUp(KeyCode.Escape) && Bank.instance.isBankOpen)
		{
			Bank.instance.HideDialogs();
		}
	}
}
