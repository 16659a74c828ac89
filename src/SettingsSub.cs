/*
 * Shows a submarine holding the settings controls: a help button, plus a row with leaderboards,
 * achievements, music and sound buttons. Presses on the first three are forwarded as the
 * HelpButtonPressed, LeaderboardButtonPressed and AchievementButtonPressed events. The music and
 * sound buttons flip the Settings flags, save them, and update their icons and audio volumes in
 * place. Buttons react only between StartListening and StopListening. Destroy stops listening and
 * drops the per-frame Update, which spins the rotor and bobs the sub around baseY.
 */
using UnityEngine;

public class SettingsSub : FContainer
{
	public float baseY;
	private FSprite _rotorBlades;
	private FSprite _rotorBase;
	private FSprite _background;
	private FSpacer _buttonSpacer;
	private FButton _buttonHelp;
	private FButton _buttonLeaderboards;
	private FButton _buttonAchievements;
	private FButton _buttonMusic;
	private FButton _buttonSoundFx;
	/// <summary>
	/// Accumulated in Update, so the blade phase stays continuous when the speed changes.
	/// </summary>
	private float _rotorAngle;
	
	public float rotorSpeed = 1f;
	/// <summary>
	/// The speed actually applied each frame. Update moves it toward rotorSpeed.
	/// </summary>
	private float _realRotorSpeed = 1f;
	
	public event SettingsSub.SettingsSubEventHandler HelpButtonPressed;
	
	public event SettingsSub.SettingsSubEventHandler LeaderboardButtonPressed;
	
	public event SettingsSub.SettingsSubEventHandler AchievementButtonPressed;
	
	public SettingsSub()
	{
		this._background = new FSprite("Sub");
		this._background.scale = 1.25f;
		this._rotorBlades = new FSprite("Sub_Rotor_1");
		this._rotorBlades.anchorX = 1f;
		// The rotor position comes from the hull's width after its 1.25 scale, not from the rotor
		// sprites' own scale.
		this._rotorBlades.x = -this._background.width * 0.5f + 5f;
		this._rotorBlades.y = -this._background.height * 0.17f;
		this._rotorBase = new FSprite("Sub_Rotor_0");
		this._rotorBase.anchorX = 1f;
		this._rotorBase.x = -this._background.width * 0.5f + 5f;
		this._rotorBase.y = -this._background.height * 0.17f;
		this.AddChild(this._rotorBlades);
		this.AddChild(this._rotorBase);
		this.AddChild(this._background);
		this._buttonHelp = new FButton("Button_Help");
		this._buttonHelp.x = 42f;
		this._buttonHelp.y = 60f;
		this.AddChild(this._buttonHelp);
		this._buttonSpacer = new FSpacer(FSpacerType.Horizontal, false);
		this._buttonSpacer.spacing = Defines.GUI_SPACING * 2f;
		this._buttonSpacer.y = -this._background.height * 0.18f;
		// When leaderboards are unsupported, an empty-window button takes the slot, so the row
		// keeps the same number of buttons.
		if (ScoresAndAchievementsManager.instance.leaderboardsSupported)
		{
			this._buttonLeaderboards = new FButton("Button_Leaderboards_G+");
			this._buttonSpacer.AddChild(this._buttonLeaderboards);
		}
		else
		{
			this._buttonLeaderboards = new FButton("Button_Empty_Window");
			this._buttonSpacer.AddChild(this._buttonLeaderboards);
		}
		// A supported achievements button goes second. An unsupported one is replaced by an empty
		// button at the end, giving the order leaderboards, music, sound, empty.
		if (ScoresAndAchievementsManager.instance.achievementsSupported)
		{
			this._buttonAchievements = new FButton("Button_Achievements_G+");
			this._buttonSpacer.AddChild(this._buttonAchievements);
		}
		this._buttonMusic = new FButton("Button_Music_On");
		this._buttonSpacer.AddChild(this._buttonMusic);
		// Replaces the On sprite the button was created with by the one that matches Settings, and
		// also applies the music state. Building the sub therefore applies the saved audio
		// settings.
		this.UpdateMusicButton();
		this._buttonSoundFx = new FButton("Button_Sound_On");
		this._buttonSpacer.AddChild(this._buttonSoundFx);
		this.UpdateSoundFxButton();
		if (!ScoresAndAchievementsManager.instance.achievementsSupported)
		{
			this._buttonAchievements = new FButton("Button_Empty_Window");
			this._buttonSpacer.AddChild(this._buttonAchievements);
		}
		this._buttonSpacer.UpdatePositions();
		this.AddChild(this._buttonSpacer);
		FSprite controllerIcon = new FSprite("Google_Play_Controller");
		controllerIcon.color = NMMath.GetColorFromHex(3679510u);
		controllerIcon.alpha = 0.35f;
		controllerIcon.anchorX = 1f;
		if (this._buttonLeaderboards != null)
		{
			// Set after UpdatePositions, so the leaderboards button already has its x. With
			// anchorX 1, the icon's right edge sits GUI_SPACING*2 left of that button's left edge.
			controllerIcon.x = this._buttonLeaderboards.x - this._buttonLeaderboards.sprite.width * 0.5f - Defines.GUI_SPACING * 2f;
		}
		this._buttonSpacer.AddStaticChild(controllerIcon);
		this.ListenForUpdate(new Futile.FutileUpdateDelegate(this.Update));
	}
	
	private void UpdateSoundFxButton()
	{
		if (Settings.instance.soundFxOn)
		{
			this._buttonSoundFx.sprite.element = Futile.atlasManager.GetElementWithName("Button_Sound_On");
		}
		else
		{
			this._buttonSoundFx.sprite.element = Futile.atlasManager.GetElementWithName("Button_Sound_Off");
		}
		SoundPlayer.instance.SetVolume("Sound FXs", (!Settings.instance.soundFxOn) ? 0f : 1f);
		SoundPlayer.instance.SetVolume("Voices", (!Settings.instance.soundFxOn) ? 0f : 1f);
	}
	
	private void UpdateMusicButton()
	{
		if (Settings.instance.musicOn)
		{
			this._buttonMusic.sprite.element = Futile.atlasManager.GetElementWithName("Button_Music_On");
		}
		else
		{
			this._buttonMusic.sprite.element = Futile.atlasManager.GetElementWithName("Button_Music_Off");
		}
		AudioController.EnableMusic(Settings.instance.musicOn);
	}
	
	public void Destroy()
	{
		// Detaches the button handlers that StartListening attached before dropping the update
		// callback.
		this.StopListening();
		this.RemoveListenForUpdate();
		this.DisableSingleTouch();
	}
	
	public void StartListening()
	{
		this._buttonHelp.SignalRelease += new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		// These support checks match those in the constructor and StopListening, so placeholder
		// buttons are never subscribed and pressing them does nothing.
		if (ScoresAndAchievementsManager.instance.leaderboardsSupported)
		{
			this._buttonLeaderboards.SignalRelease += new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		}
		if (ScoresAndAchievementsManager.instance.achievementsSupported)
		{
			this._buttonAchievements.SignalRelease += new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		}
		this._buttonMusic.SignalRelease += new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		this._buttonSoundFx.SignalRelease += new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
	}
	
	public void StopListening()
	{
		// Removing a newly created delegate works because C# delegates are equal when their target
		// and method match.
		this._buttonHelp.SignalRelease -= new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		if (ScoresAndAchievementsManager.instance.leaderboardsSupported)
		{
			this._buttonLeaderboards.SignalRelease -= new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		}
		if (ScoresAndAchievementsManager.instance.achievementsSupported)
		{
			this._buttonAchievements.SignalRelease -= new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		}
		this._buttonMusic.SignalRelease -= new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
		this._buttonSoundFx.SignalRelease -= new FButton.ButtonSignalDelegate(this.HandleButtonReleased);
	}
	
	private void HandleButtonReleased(FButton button)
	{
		if (button == this._buttonHelp)
		{
			SoundPlayer.instance.PlaySound("Button");
			// Each event is checked for null, so a press with no subscriber only plays the click.
			if (this.HelpButtonPressed != null)
			{
				this.HelpButtonPressed();
			}
		}
		else if (button == this._buttonLeaderboards)
		{
			SoundPlayer.instance.PlaySound("Button");
			if (this.LeaderboardButtonPressed != null)
			{
				this.LeaderboardButtonPressed();
			}
		}
		else if (button == this._buttonAchievements)
		{
			SoundPlayer.instance.PlaySound("Button");
			if (this.AchievementButtonPressed != null)
			{
				this.AchievementButtonPressed();
			}
		}
		else if (button == this._buttonMusic)
		{
			// The flag is flipped and saved before the refresh, because the Update helpers read
			// the new value back from Settings.
			Settings.instance.musicOn = !Settings.instance.musicOn;
			Settings.instance.Save();
			this.UpdateMusicButton();
			SoundPlayer.instance.PlaySound("Button");
		}
		else if (button == this._buttonSoundFx)
		{
			Settings.instance.soundFxOn = !Settings.instance.soundFxOn;
			Settings.instance.Save();
			this.UpdateSoundFxButton();
			SoundPlayer.instance.PlaySound("Button");
		}
	}
	
	public void Update()
	{
		// _realRotorSpeed is passed through NMMath.Merge with rotorSpeed and a factor of five
		// times the frame time. The angle then accumulates the result.
		this._realRotorSpeed = NMMath.Merge(this._realRotorSpeed, this.rotorSpeed, 5f * FishMain.time);
		this._rotorAngle += this._realRotorSpeed * FishMain.time;
		// scaleY runs from -1 to 1. At speed 1, one cycle takes about 6.3 units of FishMain.time.
		this._rotorBlades.scaleY = Mathf.Sin(this._rotorAngle);
		// Bobs ±5 units around baseY with a period of about 6.3 s of real time. Unlike the credits
		// sub, it does not tilt.
		this.y = this.baseY + Mathf.Sin(Time.realtimeSinceStartup) * 5f;
	}
	
	public float rotorX
	{
		get
		{
			// Horizontal center of the rotor base, which is anchored at its right edge.
			return this._rotorBase.x - this._rotorBase.width * 0.5f;
		}
	}
	
	public float rotorY
	{
		get
		{
			return this._rotorBase.y;
		}
	}
	
	public delegate void SettingsSubEventHandler();
}
