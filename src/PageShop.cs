/*
 * Runs the shop screen: three tabbed sub-pages (power-ups, outfits, challenges) with only the
 * selected one attached to a shared container, plus quit and play buttons. Start builds
 * everything, scales the page and tabs down when they don't fit above the button row, and counts
 * the visit. When a sub-page opens its buy dialog, the tabs and buttons are disconnected until it
 * closes. Escape hides the bank's dialogs first, then closes that buy dialog, then leaves for the
 * title page. Each sub-page is updated every frame, attached or not.
 */
using UnityEngine;

public class PageShop : Page
{
	private WaterBackground _background;
	
	/// <summary>
	/// The sub-page whose buy dialog is open, or null; escape closes its dialog before leaving the
	/// page.
	/// </summary>
	private SubPageShop _shopShowingBuyDialog;
	
	private FSpacer _buttonContainer;
	
	private FButton _buttonPlay;
	private FButton _buttonQuit;
	private FButton _buttonPrev;
	private FButton _buttonNext;
	
	private FContainer _pageContainer;
	private SubPageShop[] _pages = new SubPageShop[3];
	
	private FButton[] _tabs = new FButton[3];
	/// <summary>
	/// Index of the attached sub-page; it starts at 0, matching the page attached in Start.
	/// </summary>
	private int _currentPage;
	
	public PageShop() : base(PageTypes.ShopPage)
	{
	}
	
	public override void Start()
	{
		Futile.atlasManager.LoadAtlas("Atlases/Page_Settings_Shop");
		
		_background = new WaterBackground();
		AddChild(_background);
		
		_bottomY = -Futile.screen.halfHeight;
		_topY = _bottomY + _background.height;
		
		_buttonContainer = new FSpacer(FSpacerType.Horizontal, false);
		_buttonContainer.spacing = Defines.BUTTON_SPACING;
		AddChild(_buttonContainer);
		
		FSpacer tabsContainer = new FSpacer(FSpacerType.Horizontal, false);
		tabsContainer.spacing = Defines.GUI_SPACING;
		
		// Tab 0 starts in the selected look (Shop_Tab_0, y 6, label 2) and the others in the
		// unselected one; SwitchToPage uses the same values.
		_tabs[0] = new FButton("Shop_Tab_0");
		_tabs[0].AddLabel("Font_Small", TextManager.GetInstance().GetText("STORE_POWER_UPS"), Defines.BUTTON_TEXT_COLOR);
		_tabs[0].label.y = 2;
		_tabs[0].y = 6;
		tabsContainer.AddChild(_tabs[0]);
		_tabs[1] = new FButton("Shop_Tab_1");
		_tabs[1].AddLabel("Font_Small", TextManager.GetInstance().GetText("STORE_OUTFITS"), Defines.BUTTON_TEXT_COLOR);
		_tabs[1].label.y = 4;
		_tabs[1].y = 1;
		tabsContainer.AddChild(_tabs[1]);
		_tabs[2] = new FButton("Shop_Tab_1");
		_tabs[2].AddLabel("Font_Small", TextManager.GetInstance().GetText("STORE_CHALLENGES"), Defines.BUTTON_TEXT_COLOR);
		_tabs[2].label.y = 4;
		_tabs[2].y = 1;
		tabsContainer.AddChild(_tabs[2]);
		tabsContainer.UpdatePositions();
		AddChild(tabsContainer);
		
		_pageContainer = new FContainer();
		AddChild(_pageContainer);
		
		// Only the first sub-page is attached; the other two are built but stay detached until
		// their tab is picked.
		_pages[0] = new SubPageShopPowerUps();
		_pageContainer.AddChild(_pages[0]);
		
		_pages[1] = new SubPageShopPowerFish();
		
		_pages[2] = new SubPageShopChallenges();
		
		for(int i = 0; i < _pages.Length; i++)
		{
			if(_pages[i] != null)
			{
				_pages[i].BuyDialogOpened += HandleBuyDialogOpened;
				_pages[i].BuyDialogClosed += HandleBuyDialogClosed;
			}
		}
		
		// First placement, from the unscaled height; it is recomputed below once the scale is
		// known.
		tabsContainer.y = _pageContainer.y + _pages[0].height * 0.5f + 4;
		
		AddButtons();
		
		_buttonContainer.y = -Futile.screen.halfHeight + _buttonPlay.sprite.height * 0.5f + Defines.GUI_SPACING * 2;

		// Fit check: the available height is the screen minus the play button and 3 GUI spacings,
		// and the needed height is page plus tabs plus half a blue button. Example: 540 available
		// over 600 needed scales the page and tabs to 0.9.
		float blueButtonHeight = Futile.atlasManager.GetElementWithName("Button_Blue").sourceRect.height;
		float yDist = Futile.screen.height - _buttonPlay.sprite.height - Defines.GUI_SPACING * 3;
		float totalHeight = _pages[0].height + tabsContainer.height + blueButtonHeight * 0.5f;
		if(totalHeight > yDist)
		{
			_pageContainer.scale = yDist/totalHeight;
			tabsContainer.scale = _pageContainer.scale;
		}

		// Centres the page in the available height above the top edge of the button row.
		_pageContainer.y = _buttonContainer.y + _buttonPlay.sprite.height * 0.5f + yDist * 0.5f;
		
		// The tabs sit 4 units above the top of the scaled page.
		tabsContainer.y = _pageContainer.y + _pages[0].height * _pageContainer.scale * 0.5f + 4;
		
		Stats.instance.shopVisits++;
		Stats.instance.Save();
		
		base.Start();
	}
	
	public override void Begin()
	{
		// Shows the bank in the lower-right corner while the shop is open.
		Bank.instance.position = BankPositions.Lower_Right;
		Bank.instance.Show(false);
		
		base.Begin();
	}
	
	public override void Destroy()
	{
		// Input is removed and the sub-page handlers detached before each sub-page is destroyed
		// and dropped, so HandleUpdate skips them afterwards.
		StopListening();

		for(int i = 0; i < _pages.Length; i++)
		{
			if(_pages[i] != null)
			{
				_pages[i].BuyDialogOpened -= HandleBuyDialogOpened;
				_pages[i].BuyDialogClosed -= HandleBuyDialogClosed;
				_pages[i].Destroy();
				_pages[i] = null;
			}
		}
		
		Futile.atlasManager.UnloadAtlas("Atlases/Page_Settings_Shop");

		base.Destroy();
	}
	
	private void StartListening()
	{
		// Handlers are attached with +=, so calls must alternate with StopListening or handlers
		// fire twice; AddButtons makes the first call.
		for(int i = 0; i < _tabs.Length; i++)
		{
			_tabs[i].SignalRelease += HandleButtonRelease;
		}
		_buttonQuit.SignalRelease += HandleButtonRelease;
		_buttonPlay.SignalRelease += HandleButtonRelease;
	}
	
	private void HandleBuyDialogOpened(SubPageShopTypes pageType)
	{
		// Finds the sub-page matching the event's type so escape can close its dialog, then blocks
		// the tabs, quit and play.
		foreach(var page in _pages)
		{
			if(page.pageType() == pageType)
			{
				_shopShowingBuyDialog = page;
			}
		}
		
		StopListening();
	}
	
	private void HandleBuyDialogClosed(SubPageShopTypes pageType)
	{
		_shopShowingBuyDialog = null;
		StartListening();
	}
	
	private void StopListening()
	{
		for(int i = 0; i < _tabs.Length; i++)
		{
			_tabs[i].SignalRelease -= HandleButtonRelease;
		}
		_buttonQuit.SignalRelease -= HandleButtonRelease;
		_buttonPlay.SignalRelease -= HandleButtonRelease;
	}
	
	private void AddButtons()
	{
		_buttonQuit = new FButtonScale("Button_Quit");
		_buttonQuit.x = -Futile.screen.halfWidth + _buttonQuit.sprite.width * 0.5f + Defines.GUI_SPACING;
		_buttonQuit.y = Futile.screen.halfHeight - _buttonQuit.sprite.height * 0.5f - Defines.GUI_SPACING;
		_buttonQuit.alpha = 0.0f;
		_buttonQuit.rotation = 90.0f;
		AddChild(_buttonQuit);
		Go.to(_buttonQuit, 0.35f, new TweenConfig().setDelay(0.5f).floatProp("alpha", 1.0f));		
				
		_buttonPlay = Effects.CreateBigButton("Button_Green", TextManager.GetInstance().GetText("STORE_PLAY_GAME"));
		_buttonContainer.AddChild(_buttonPlay);
		
		StartListening();
	}

	private void SwitchToPage(int pageNr)
	{
		// Choosing the current tab does nothing, not even the click sound.
		if(_currentPage != pageNr)
		{
			// Swaps which sub-page is attached, then restyles every tab, tweening the chosen one
			// up to y 6 and the rest down to y 1.
			_pages[_currentPage].RemoveFromContainer();
			_pageContainer.AddChild(_pages[pageNr]);
			
			_currentPage = pageNr;
			
			SoundPlayer.instance.PlaySound("Button");
			
			for(int i = 0; i < _tabs.Length; i++)
			{
				if(i == _currentPage)
				{
					_tabs[i].SetElements("Shop_Tab_0", "Shop_Tab_0", "Shop_Tab_0");
					Go.to(_tabs[i], 0.1f, new TweenConfig().floatProp("y", 6).setEaseType(EaseType.SineInOut));
					Go.to(_tabs[i].label, 0.1f, new TweenConfig().floatProp("y", 2).setEaseType(EaseType.SineInOut));
				}
				else
				{
					_tabs[i].SetElements("Shop_Tab_1", "Shop_Tab_1", "Shop_Tab_1");
					Go.to(_tabs[i], 0.1f, new TweenConfig().floatProp("y", 1).setEaseType(EaseType.SineInOut));
					Go.to(_tabs[i].label, 0.1f, new TweenConfig().floatProp("y", 4).setEaseType(EaseType.SineInOut));
				}	
			}
		}
	}
	
	private void HandleButtonRelease(FButton button)
	{
		if(button == _buttonPlay)
		{
			FishMain.instance.GoToPage(PageTypes.GamePage);
		}
		else if(button == _buttonQuit)
		{
			FishMain.instance.GoToPage(PageTypes.TitlePage);
		}
		else if(button == _tabs[0])
		{
			SwitchToPage(0);
		}
		else if(button == _tabs[1])
		{
			SwitchToPage(1);
		}
		else if(button == _tabs[2])
		{
			SwitchToPage(2);
		}
	}
	
	public override void HandleUpdate()
	{
		// Escape priority: the open bank first, then a buy dialog, then back to the title page.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if(Bank.instance.isBankOpen)
			{
				Debug.Log("BANK - Closing Bank");
				Bank.instance.HideDialogs();
			}
			else if(_shopShowingBuyDialog != null)
			{
				_shopShowingBuyDialog.CloseBuyDialog();
			}
			else
			{
				FishMain.instance.GoToPage(PageTypes.TitlePage);
			}
		}
		
		//Update pages
		foreach(var page in _pages)
		{
			// Each sub-page gets FishMain.time every frame, including the detached ones.
			if(page != null)
			{
				page.Update(FishMain.time);
			}
		}
	}
}
