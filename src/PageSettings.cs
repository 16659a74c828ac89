/*
 * Runs the settings screen: a bottom row of language, credits and Play Games sign-in buttons, a
 * quit button, and a settings submarine whose own buttons open the tutorial, leaderboard and
 * achievements. StartListening wires input and StopListening tears it down. Each dialog or credits
 * path disconnects input first and reconnects it when it ends, so the two calls must stay
 * balanced. The credits button builds a row of credit subs and switches HandleUpdate into a timed
 * state that slides the row across the screen, dragging the settings sub along with it.
 * HandleUpdate also emits bubbles from each sub's rotor, more often as the rotor speed rises.
 */
using UnityEngine;

public class PageSettings : Page, FSingleTouchableInterface
{
	
	/// <summary>
	/// Slots in _creditSubs; each constant picks one credit entry, so the six values must stay
	/// distinct and below the array length of 6.
	/// </summary>
	private const int _creditCode = 0;
	private const int _creditGfx = 1;
	private const int _creditSoundFx = 2;
	private const int _creditMusic = 3;
	private const int _creditFutile = 4;
	private const int _creditThanks = 5;
	
	private WaterBackground _background;
	
	private FSpacer _buttonContainer;
	
	private FButton _buttonQuit;
	private FButton _buttonLanguage;
	private FButton _buttonReset;
	private FSliceButton _buttonGoogle;
	private FButton _buttonCredits;

	private SettingsSub _settingsSub;
	/// <summary>
	/// Filled only when the credits are opened, so entries may be null before then; Destroy and the
	/// bubble loop check for that.
	/// </summary>
	private CreditsSub[] _creditSubs = new CreditsSub[6];
	
	private FSpacer _creditSpacer;
	
	/// <summary>
	/// Progress gained per unit of FishMain.time during credits: 0.025 makes a full pass take 40
	/// units, and 0.5 (after escape or a touch release) cuts that to 2.
	/// </summary>
	private float _creditSubsSpeed = 0.0f;
	
	private float _creditSpacerStartX;
	private float _creditSpacerEndX;
	
	/// <summary>
	/// Distance from the credit row to the settings sub, taken when credits open, so the sub can
	/// ride along with the row.
	/// </summary>
	private float _settingsSubOffset;
	
	private PageSettingsStates _state;
	/// <summary>
	/// Runs from 0 to 1 during credits and is reset to 0 whenever the state changes.
	/// </summary>
	private float _stateProgress;
	
	public PageSettings() : base(PageTypes.SettingsPage)
	{
	}

	public override void Start()
	{
		Futile.atlasManager.LoadAtlas("Atlases/Page_Settings_Shop");
		Futile.atlasManager.LoadAtlas("Atlases/Tutorial");
		Futile.atlasManager.LoadAtlas("Atlases/Tutorial2");

		_background = new WaterBackground();
		AddChild(_background);
		
		// Page bounds run from the screen bottom up by the background's height.
		_bottomY = -Futile.screen.halfHeight;
		_topY = _bottomY + _background.height;

		_buttonContainer = new FSpacer(FSpacerType.Horizontal, false);
		_buttonContainer.spacing = Defines.BUTTON_SPACING;
		AddChild(_buttonContainer);

		_settingsSub = new SettingsSub();
		// baseY records the resting height, so it must be set after y.
		_settingsSub.y = 30;
		_settingsSub.baseY = _settingsSub.y;
		AddChild(_settingsSub);

		// AddButtons must run before StartListening and StartListeningToQuit, which subscribe to
		// the buttons it creates.
		AddButtons();
		
		StartListening();
		StartListeningToQuit();
		
		EnableSingleTouch();
		
		// The version number is anchored by its bottom-right corner near the screen's lower-right,
		// starts invisible, and after a delay of 10 fades in only to a quarter alpha.
		TrackedBundleVersionInfo versionInfo = new TrackedBundleVersion().current;
		FLabel versionLabel = new FLabel("Font", "" + versionInfo.version);
		versionLabel.color = Color.black;
		versionLabel.alpha = 0.0f;
		versionLabel.scale = 0.5f;
		versionLabel.anchorX = 1.0f;
		versionLabel.anchorY = 0.0f;
		versionLabel.x = Futile.screen.halfWidth - Defines.GUI_SPACING * 2;
		versionLabel.y = -Futile.screen.halfHeight + Defines.GUI_SPACING;
		AddChild(versionLabel);
		Go.to(versionLabel, 0.5f, new TweenConfig().setDelay(10).floatProp("alpha", 0.25f));
		
		_state = PageSettingsStates.Normal;
		_stateProgress = 0;
		
		base.Start();
	}
	
	public override void Destroy()
	{
		// Credit subs exist only once the credits have been opened, hence the null checks.
		_settingsSub.Destroy();
		
		for(int i = 0; i < _creditSubs.Length; i++)
		{
			if(_creditSubs[i] != null) _creditSubs[i].Destroy();
		}
		
		DisableSingleTouch();
		StopListening();
		
		Futile.atlasManager.UnloadAtlas("Atlases/Page_Settings_Shop");
		Futile.atlasManager.UnloadAtlas("Atlases/Tutorial");
		Futile.atlasManager.UnloadAtlas("Atlases/Tutorial2");

		base.Destroy();
	}

	/// <summary>
	/// The quit button is wired separately so the language, reset and tutorial dialogs can switch
	/// it off along with the rest, while the credits sequence leaves it active.
	/// </summary>
	private void StartListeningToQuit()
	{
		_buttonQuit.SignalRelease += HandleButtonRelease;
	}
	
	private void StopListeningToQuit()
	{
		_buttonQuit.SignalRelease -= HandleButtonRelease;
	}
	
	/// <summary>
	/// Handlers are attached with +=, so each call must be matched by StopListening before the next
	/// one, or handlers fire twice. The reset button is optional and guarded for null.
	/// </summary>
	private void StartListening()
	{
		_settingsSub.StartListening();
		
		_settingsSub.HelpButtonPressed += HandleHelpButtonPressed;
		_settingsSub.LeaderboardButtonPressed += HandleLeaderboardButtonPressed;
		_settingsSub.AchievementButtonPressed += HandleAchievementButtonPressed;
		
		_buttonLanguage.isEnabled = true;
		_buttonLanguage.SignalRelease += HandleButtonRelease;
		
		if(_buttonReset != null)
		{
			_buttonReset.isEnabled = true;
			_buttonReset.SignalRelease += HandleButtonRelease;
		}
		
		_buttonGoogle.isEnabled = true;
		_buttonGoogle.SignalRelease += HandleGoogleButtonRelease;
		// Play Games authentication results relabel the sign-in button as they arrive.
		GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		
		_buttonCredits.isEnabled = true;
		_buttonCredits.SignalRelease += HandleButtonRelease;
	}
	
	private void StopListening()
	{
		_settingsSub.StopListening();
		
		_settingsSub.HelpButtonPressed -= HandleHelpButtonPressed;
		_settingsSub.LeaderboardButtonPressed -= HandleLeaderboardButtonPressed;
		_settingsSub.AchievementButtonPressed -= HandleAchievementButtonPressed;
		
		_buttonLanguage.isEnabled = false;
		_buttonLanguage.SignalRelease -= HandleButtonRelease;
		
		if(_buttonReset != null)
		{
			_buttonReset.isEnabled = false;
			_buttonReset.SignalRelease -= HandleButtonRelease;
		}
		
		_buttonGoogle.isEnabled = false;
		_buttonGoogle.SignalRelease -= HandleGoogleButtonRelease;
		GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		
		_buttonCredits.isEnabled = false;
		_buttonCredits.SignalRelease -= HandleButtonRelease;
	}
	
	/// <summary>
	/// Slides the row down until its centre is two of its heights below the screen's bottom edge.
	/// </summary>
	private void HideButtons(float delay)
	{
		float endY = -Futile.screen.halfHeight - _buttonContainer.height * 2;
		Go.to(_buttonContainer, 0.35f, new TweenConfig().setDelay(delay).floatProp("y", endY).setEaseType(EaseType.BackOut));		
	}
	
	private void ShowButtons(float delay)
	{
		// Starts with the row's centre one height below the bottom edge and tweens up to the same
		// resting y that AddButtons sets, with its bottom edge 2 GUI spacings above the screen
		// bottom.
		_buttonContainer.y = -Futile.screen.halfHeight - _buttonContainer.height;
		float endY = -Futile.screen.halfHeight + _buttonContainer.height * 0.5f + Defines.GUI_SPACING * 2;
		Go.to(_buttonContainer, 0.35f, new TweenConfig().setDelay(delay).floatProp("y", endY).setEaseType(EaseType.BackOut));		
	}
	
	private void CreateCreditSubs()
	{
		// Credits are added in reverse slot order, with y alternating between -50 and 50, so
		// neighbouring entries zigzag.
		_creditSpacer = new FSpacer(FSpacerType.Horizontal, false);
		
		_creditSubs[_creditThanks] = new CreditsSub(null, TextManager.GetInstance().GetText("CREDITS_THANK_YOU_FOR_PLAYING"), null);
		_creditSubs[_creditThanks].y = -50;
		_creditSpacer.AddChild(_creditSubs[_creditThanks]);
		
		_creditSubs[_creditFutile] = new CreditsSub(TextManager.GetInstance().GetText("CREDITS_POWERED_BY"), "Futile", "struct.ca/futile");;
		_creditSubs[_creditFutile].y = 50;
		_creditSpacer.AddChild(_creditSubs[_creditFutile]);
		
		_creditSubs[_creditMusic] = new CreditsSub(TextManager.GetInstance().GetText("CREDITS_MUSIC"), "Alex Rivers", "music.example");;
		_creditSubs[_creditMusic].y = -50;
		_creditSpacer.AddChild(_creditSubs[_creditMusic]);
		
		_creditSubs[_creditSoundFx] = new CreditsSub(TextManager.GetInstance().GetText("CREDITS_SOUND_FX"), "Sam Harbor", "www.soundfx.example");;
		_creditSubs[_creditSoundFx].y = 50;
		_creditSpacer.AddChild(_creditSubs[_creditSoundFx]);
		
		_creditSubs[_creditGfx] = new CreditsSub(TextManager.GetInstance().GetText("CREDITS_GRAPHIC_DESIGN"), "Chris Meadow", null);
		_creditSubs[_creditGfx].y = -50;
		_creditSpacer.AddChild(_creditSubs[_creditGfx]);
		
		_creditSubs[_creditCode] = new CreditsSub(TextManager.GetInstance().GetText("CREDITS_GAME_DESIGN_AND_CODE"), "Pat Stone", null);
		_creditSubs[_creditCode].y = 50;
		_creditSpacer.AddChild(_creditSubs[_creditCode]);

		// Spacing must be set before UpdatePositions so that the width measured below includes it.
		_creditSpacer.spacing = 100;
		_creditSpacer.UpdatePositions();
		
		// Start and end are mirror images. The row begins fully past the left edge, at 10% beyond
		// half the screen width plus half its own width, and ends equally far past the right edge,
		// so its midpoint is x 0.
		_creditSpacer.x = -Futile.screen.halfWidth * 1.1f - _creditSpacer.width * 0.5f;
		_creditSpacerStartX = _creditSpacer.x;
		_creditSpacerEndX = Futile.screen.halfWidth * 1.1f + _creditSpacer.width * 0.5f;
		
		// Example: if the sub sits at x 0 and the row starts at -600, the offset is 600.
		_settingsSubOffset = _settingsSub.x - _creditSpacer.x;
		
		// baseY is captured only after every y value has been set.
		for(int i = 0; i < _creditSubs.Length; i++)
		{
			_creditSubs[i].baseY = _creditSubs[i].y;
		}
		
		AddChild(_creditSpacer);
	}
	
	private void AddButtons()
	{
		_buttonQuit = new FButtonScale("Button_Quit");
		// Quit sits in the top-left corner, one GUI spacing in from both edges, and fades in after
		// half a unit of delay.
		_buttonQuit.x = -Futile.screen.halfWidth + _buttonQuit.sprite.width * 0.5f + Defines.GUI_SPACING;
		_buttonQuit.y = Futile.screen.halfHeight - _buttonQuit.sprite.height * 0.5f - Defines.GUI_SPACING;
		_buttonQuit.alpha = 0.0f;
		_buttonQuit.rotation = 90.0f;
		AddChild(_buttonQuit);
		Go.to(_buttonQuit, 0.35f, new TweenConfig().setDelay(0.5f).floatProp("alpha", 1.0f));		
				
		CreateTextButtons();
		
		// UpdatePositions lays out the buttons first so the container height is known. The y then
		// puts the row's bottom edge 2 GUI spacings above the screen bottom.
		_buttonContainer.UpdatePositions();
		_buttonContainer.y = -Futile.screen.halfHeight + _buttonContainer.height * 0.5f + Defines.GUI_SPACING * 2;
	}
	
	private void CreateTextButtons()
	{
		// Existing buttons are removed first so a repeat call replaces them instead of adding a
		// second set.
		if(_buttonLanguage != null) _buttonLanguage.RemoveFromContainer();
		if(_buttonCredits != null) _buttonCredits.RemoveFromContainer();
		if(_buttonGoogle != null) _buttonGoogle.RemoveFromContainer();
		
		_buttonLanguage = Effects.CreateBigButton("Button_Green", TextManager.GetInstance().GetText("SETTINGS_LANGUAGE"));
		_buttonContainer.AddChild(_buttonLanguage);
		
		_buttonCredits = Effects.CreateBigButton("Button_Blue", TextManager.GetInstance().GetText("SETTINGS_CREDITS"));
		_buttonContainer.AddChild(_buttonCredits);
		
		_buttonGoogle = new FSliceButton(140, 29, "Button_G+_Signin", "Button_G+_Signin_Pressed");
		var text = TextManager.GetInstance().GetText("SETTINGS_GOOGLE_SIGNIN");
		// The label shows the current sign-in state; the authentication handlers relabel it later.
		if(PlayGameServices.isSignedIn()) text = TextManager.GetInstance().GetText("SETTINGS_GOOGLE_SIGNOUT");
		_buttonGoogle.AddLabel("Font_Roboto", text, 45, 20);
		_buttonContainer.AddChild(_buttonGoogle);
	}
	
	private void HandleButtonRelease(FButton button)
	{
		if(button == _buttonQuit)
		{
			FishMain.instance.GoToPage(PageTypes.TitlePage);
		}
		else if(button == _buttonLanguage)
		{
			// Language: the bottom row is hidden, and all input, including quit, stays off until
			// HandleDialogClosed restores it.
			StopListening();
			HideButtons(0.0f);
			StopListeningToQuit();
			
			Dialog dialog = new DialogLanguage();
			dialog.DialogClosed += HandleDialogClosed;
			dialog.Show(DialogAnimations.GrowShrinkAlpha);
			AddChild(dialog);
		}
		else if(button == _buttonReset)
		{
			// Reset leaves the buttons visible but disables all input while the confirmation is
			// open; HandleDialogClosed matches on the dialog id "Reset".
			StopListening();
			StopListeningToQuit();
			
			Dialog dialog = new DialogYesNo(TextManager.GetInstance().GetText("SETTINGS_RESET_DIALOG_HEADER"), TextManager.GetInstance().GetText("SETTINGS_RESET_TEXT"), TextManager.GetInstance().GetText("YES"), TextManager.GetInstance().GetText("NO"));
			dialog.dialogId = "Reset";
			dialog.DialogClosed += HandleDialogClosed;
			dialog.Show(DialogAnimations.GrowShrinkAlpha);	
			AddChild(dialog);
		}
		else if(button == _buttonCredits)
		{
			// Credits: input other than quit returns only when HandleUpdate finishes the pass. The
			// rotor speed rises to 10, so bubbles are far denser during the show.
			StopListening();
			HideButtons(0.0f);
			
			CreateCreditSubs();
			_creditSubsSpeed = 0.025f;
			_settingsSub.rotorSpeed = 10;
			
			_state = PageSettingsStates.Credits;
			_stateProgress = 0;
		}
	}
	
	private void HandleGoogleButtonRelease(FSliceButton button)
	{
		if(button == _buttonGoogle)
		{
			// Signing out also disables play services in the settings and calls the failure
			// handler directly to restore the sign-in label. Signing in clears the flag and leaves
			// relabelling to the GPGManager events. Either way the flag is saved.
			if(PlayGameServices.isSignedIn())
			{
				ScoresAndAchievementsManager.instance.SignOut();
				Settings.instance.disablePlayServices = true;
				authenticationFailedEvent(null);
			}
			else
			{
			    Settings.instance.disablePlayServices = false;
				PlayGameServices.authenticate();
			}
			Settings.instance.Save();
		}
	}
	
	private void authenticationSucceededEvent( string playerId )
	{
		var text = TextManager.GetInstance().GetText("SETTINGS_GOOGLE_SIGNOUT");
		_buttonGoogle.AddLabel("Font_Roboto", text, 45, 20);
		// Assigns spacing its own value, so the value is unchanged; whatever the setter does on
		// assignment is the only effect.
		_buttonContainer.spacing = _buttonContainer.spacing;
	}
	
	private void authenticationFailedEvent( string error )
	{
		var text = TextManager.GetInstance().GetText("SETTINGS_GOOGLE_SIGNIN");
		_buttonGoogle.AddLabel("Font_Roboto", text, 45, 20);
		_buttonContainer.spacing = _buttonContainer.spacing;
	}
	
	void HandleDialogClosed (Dialog dialog)
	{
		// Dialogs are matched by dialogId; any other id, such as the tutorial's, only restores
		// input.
		if(dialog.dialogId.Equals("Reset"))
		{
			if(dialog.lastPressedButtonData.Equals("Yes"))
			{
				// Coin and pearl balances are read before Stats is reset and written back
				// afterwards, so a progress reset keeps the player's currency.
				uint coinsBalance = Stats.instance.coinsBalance;
				uint pearlsBalance = Stats.instance.pearlsBalance;
				
				Stats.instance.Reset();
				
				Stats.instance.coinsBalance = coinsBalance;
				Stats.instance.pearlsBalance = pearlsBalance;
				Stats.instance.Save();
				
				Settings.instance.Reset();
			    Challenges.instance.Reset();
				
			    ShopData.instance.Reset();
				
				Boosts.instance.Reset();
				
				LocalAchievements.instance.Reset();
				
				StartListening();
				StartListeningToQuit();
			}
		}
		else if(dialog.dialogId.Equals("DialogLanguage"))
		{
			// A different language is saved and opens the loading page, which leaves this page.
			// Picking the current language only restores the button row and input.
			if(!TextManager.GetInstance().language.Equals(dialog.lastPressedButtonData))
			{
				Settings.instance.language = (string)dialog.lastPressedButtonData;
				Settings.instance.Save();
				
				FishMain.instance.GoToPage(PageTypes.LoadingPage);
			}
			else
			{
				ShowButtons(0.0f);
				
				StartListening();
				StartListeningToQuit();
			}
		}
		else
		{
			StartListening();
			StartListeningToQuit();
		}
		
		// Each closed dialog is detached here, after its result has been handled.
		dialog.RemoveFromContainer();
	}
	
	private void HandleHelpButtonPressed()
	{
		StopListening();
		StopListeningToQuit();
		
		// Opening the tutorial disables all page input. Its "Tutorial" id falls through to the
		// else branch in HandleDialogClosed, which restores input.
		Dialog dialog = new DialogTutorial(4);
		dialog.dialogId = "Tutorial";
		dialog.DialogClosed += HandleDialogClosed;
		dialog.Show(DialogAnimations.GrowShrinkAlpha);
		AddChild(dialog);
	}
	
	private void HandleLeaderboardButtonPressed()
	{
		Debug.Log("kim - leaderboard button pressed");
		ScoresAndAchievementsManager.instance.ShowLeaderboard(Leaderboards.Best_Distance);
	}
	
	private void HandleAchievementButtonPressed()
	{
		ScoresAndAchievementsManager.instance.ShowAchievements();
	}

	public override void HandleUpdate()
	{
		switch(_state)
		{
		case PageSettingsStates.Normal:
			if(Input.GetKeyUp(KeyCode.Escape)) FishMain.instance.GoToPage(PageTypes.TitlePage);
			break;
		case PageSettingsStates.Credits:
			// Progress grows by time times speed, so pressing escape speeds up the rest of the
			// pass.
			_stateProgress += FishMain.time * _creditSubsSpeed;
			
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				_creditSubsSpeed = 0.5f;
			}
			
			// In-out sine easing moves the row slowly at both ends and fastest around progress
			// 0.5, where it crosses x 0.
			_creditSpacer.x = NMMath.Lerp_ease(_creditSpacerStartX, _creditSpacerEndX, _stateProgress, EaseMethods.easeMethodInOutSine);
			
			// The sub rides ahead of the row by the offset for the first half and behind it for
			// the second. At progress 0 it is back at its start x. At 0.5 it jumps from +offset to
			// -offset, both past the screen edges when the sub started at 0. At 1 it lands at
			// minus its start x, which is 0 again in that case.
			if(_stateProgress < 0.5f)
			{
				_settingsSub.x = _creditSpacer.x + _settingsSubOffset;
			}
			else
			{
				_settingsSub.x = _creditSpacer.x - _settingsSubOffset;
			}
			
			// Finishing restores the normal state and the slow rotor, removes the row while the
			// subs stay in the array, and brings back input and the button row.
			if(_stateProgress >= 1.0f)
			{
				_state = PageSettingsStates.Normal;
				_stateProgress = 0;
				_settingsSub.rotorSpeed = 1;
				
				_creditSpacer.RemoveFromContainer();
				StartListening();
				ShowButtons(0.0f);
			}
			break;
		default:
			break;
		}

		//Particles
		if(NMRandom.Int(100) < _settingsSub.rotorSpeed)
		{
			// If Int(100) yields 0 to 99, the roll above adds a bubble on about rotorSpeed percent
			// of updates. The rotor point is converted from the sub's local space into this page's
			// space and shifted up to 5 units sideways.
			Vector2 settingsSubRotor = new Vector2(_settingsSub.rotorX, _settingsSub.rotorY);
			settingsSubRotor = _settingsSub.LocalToOther(settingsSubRotor, this);

			settingsSubRotor.x += NMRandom.Range(-5, 5);
			_background.AddBubbleOn(settingsSubRotor.x, settingsSubRotor.y);
		}

		if(_state == PageSettingsStates.Credits)
		{
			for(int i = 0; i < _creditSubs.Length; i++)
			{
				if(_creditSubs[i] != null)
				{
					// Credit subs use the settings sub's rotor speed for their bubble chance, so
					// they bubble at the raised credits rate.
					if(NMRandom.Int(100) < _settingsSub.rotorSpeed)
					{
						Vector2 creditRotor = new Vector2(_creditSubs[i].rotorX, _creditSubs[i].rotorY);
						creditRotor = _creditSubs[i].LocalToOther(creditRotor, this);
						_background.AddBubbleOn(creditRotor.x, creditRotor.y);
					}
				}
			}
		}
	}
	
	public bool HandleSingleTouchBegan (FTouch touch)
	{
		// Claiming every touch lets its release reach HandleSingleTouchEnded.
		return true;
	}
	
	public void HandleSingleTouchMoved (FTouch touch)
	{
		
	}
	
	public void HandleSingleTouchEnded (FTouch touch)
	{
		// Any touch release speeds up the credits. Outside the credits state progress does not
		// advance, and opening the credits resets the speed to 0.025.
		_creditSubsSpeed = 0.5f;
	}
	
	public void HandleSingleTouchCanceled (FTouch touch)
	{
		
	}

	private enum PageSettingsStates
	{
		Normal,
		Credits
	}
}
