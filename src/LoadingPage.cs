/*
 * Runs the timed loading step between pages in one of two modes, chosen by the LoadingPageTypes
 * passed in. In Startup mode it shows a black screen with two logos. After 0.75 s it loads fonts,
 * atlases, settings and saved game data, and at 1 s it moves to the destination page. In Reload
 * mode it clears every stage and unloads language-dependent assets at 0.25 s, loads them for the
 * language now in Settings at 0.75 s, and leaves at 1 s, with _guiAtlasShouldBeReloaded carrying
 * the unload step's decision over to the reload step. Any other type does nothing in HandleUpdate.
 */
using System;
using UnityEngine;

public class LoadingPage : Page
{
	/// <summary>
	/// PlayerPrefs keys. The first is written only once; the second is written on every startup
	/// load.
	/// </summary>
	private const string _key_first_version_played = "First_version_played";
	private const string _key_last_version_played = "Last_version_played";
	private float _time;
	private bool _loadingDone;
	private bool _unloadingDone;
	private bool _guiAtlasShouldBeReloaded;
	private LoadingPageTypes _type;
	private PageTypes _destinationPage;
	
	/// <summary>
	/// Only the Startup type builds visuals. A Reload page has no children of its own.
	/// </summary>
	public LoadingPage(LoadingPageTypes type, PageTypes destinationPage) : base(PageTypes.LoadingPage)
	{
		this._type = type;
		this._destinationPage = destinationPage;
		if (this._type == LoadingPageTypes.Startup)
		{
			FSprite background = new FSprite(Futile.whiteElement);
			background.color = Color.black;
			background.width = Futile.screen.width;
			background.height = Futile.screen.height;
			this.AddChild(background);
			FSpacer logos = new FSpacer(FSpacerType.Horizontal, false);
			logos.spacing = Defines.GUI_SPACING * 4f;
			logos.AddChild(new FSprite("Loading_Logo_0"));
			logos.AddChild(new FSprite("Loading_Logo_1"));
			logos.UpdatePositions();
			this.AddChild(logos);
		}
	}
	
	public override void Destroy()
	{
		if (this._type == LoadingPageTypes.Startup)
		{
			// Only the startup screen uses the Loading atlas, so only that type frees it.
			Futile.atlasManager.UnloadAtlas("Atlases/Loading");
		}
		base.Destroy();
	}
	
	public override void Begin()
	{
		base.Begin();
	}
	
	private void UnloadResources()
	{
		Bank.instance.Destroy();
		MessageBar.instance.Destroy();
		FishMain.stageBackgroundSolid.RemoveAllChildren();
		FishMain.stageParticles.RemoveAllChildren();
		FishMain.stageGame.RemoveAllChildren();
		FishMain.stageForeground.RemoveAllChildren();
		FishMain.stageGui.RemoveAllChildren();
		FishMain.stageBank.RemoveAllChildren();
		FishMain.stageMessageBar.RemoveAllChildren();
		// Reset first so that a value from an earlier unload is never carried into
		// ReloadResources.
		this._guiAtlasShouldBeReloaded = false;
		// TextManager still reports the old language here, while Settings already holds the new
		// one, so this unloads the old language's localized atlas.
		Futile.atlasManager.UnloadAtlas("Atlases/Gui_Localized_" + TextManager.GetInstance().language);
		// The fonts and base GUI atlas are swapped only when the change crosses into or out of
		// Russian. For example, English to German keeps them, while English to Russian unloads the
		// plain Gui atlas and all three fonts.
		if (TextManager.GetInstance().language.Equals("Russian") && !Settings.instance.language.Equals("Russian"))
		{
			Futile.atlasManager.UnloadFont("Font");
			Futile.atlasManager.UnloadFont("Font_Small");
			Futile.atlasManager.UnloadFont("Font_Game_Over");
			Futile.atlasManager.UnloadAtlas("Atlases/Gui_Russian");
			this._guiAtlasShouldBeReloaded = true;
		}
		if (!TextManager.GetInstance().language.Equals("Russian") && Settings.instance.language.Equals("Russian"))
		{
			Futile.atlasManager.UnloadFont("Font");
			Futile.atlasManager.UnloadFont("Font_Small");
			Futile.atlasManager.UnloadFont("Font_Game_Over");
			Futile.atlasManager.UnloadAtlas("Atlases/Gui");
			this._guiAtlasShouldBeReloaded = true;
		}
		// Runs after all GUI assets are released, so Unity's unused-asset sweep can pick them up.
		FishMain.instance.ClearStages();
		Resources.UnloadUnusedAssets();
		Futile.instance.ForceGarbageCollectionNextUpdate();
	}
	
	private void ReloadResources()
	{
		// TextManager is switched to the new language first so the atlas name below uses it. This
		// relies on UnloadResources having run, and HandleUpdate orders the two calls.
		TextManager.GetInstance().LoadLanguage(Settings.instance.language);
		Futile.atlasManager.LoadAtlas("Atlases/Gui_Localized_" + TextManager.GetInstance().language);
		if (this._guiAtlasShouldBeReloaded)
		{
			if (TextManager.GetInstance().language.Equals("Russian"))
			{
				Futile.atlasManager.LoadAtlas("Atlases/Gui_Russian");
				// The Russian files are loaded under the same font names, so a label asking for
				// "Font" gets whichever set matches the language.
				Futile.atlasManager.LoadFont("Font", "Font_Russian", "Atlases/Font_Russian", 0f, 0f);
				Futile.atlasManager.LoadFont("Font_Small", "Font_Small_Russian", "Atlases/Font_Small_Russian", 0f, 0f);
				Futile.atlasManager.LoadFont("Font_Game_Over", "Font_Game_Over_Russian", "Atlases/Font_Game_Over_Russian", 0f, 0f);
			}
			else
			{
				Futile.atlasManager.LoadAtlas("Atlases/Gui");
				Futile.atlasManager.LoadFont("Font", "Font", "Atlases/Font", 0f, 0f);
				Futile.atlasManager.LoadFont("Font_Small", "Font_Small", "Atlases/Font_Small", 0f, 0f);
				Futile.atlasManager.LoadFont("Font_Game_Over", "Font_Game_Over", "Atlases/Font_Game_Over", 0f, 0f);
			}
		}
	}
	
	private void LoadResources()
	{
		// Called on its own before Settings is read, so that TextManager exists before
		// LoadLanguage runs or its language is used.
		TextManager.GetInstance();
		Settings.instance.Load();
		// An empty saved language skips LoadLanguage and keeps whatever language TextManager
		// starts with.
		if (!Settings.instance.language.Equals(string.Empty))
		{
			TextManager.GetInstance().LoadLanguage(Settings.instance.language);
		}
		Futile.atlasManager.LoadAtlas("Atlases/Game");
		Futile.atlasManager.LoadAtlas("Atlases/Gui_Localized_" + TextManager.GetInstance().language);
		if (TextManager.GetInstance().language.Equals("Russian"))
		{
			Futile.atlasManager.LoadAtlas("Atlases/Gui_Russian");
			Futile.atlasManager.LoadFont("Font", "Font_Russian", "Atlases/Font_Russian", 0f, 0f);
			Futile.atlasManager.LoadFont("Font_Small", "Font_Small_Russian", "Atlases/Font_Small_Russian", 0f, 0f);
			Futile.atlasManager.LoadFont("Font_Game_Over", "Font_Game_Over_Russian", "Atlases/Font_Game_Over_Russian", 0f, 0f);
		}
		else
		{
			Futile.atlasManager.LoadAtlas("Atlases/Gui");
			Futile.atlasManager.LoadFont("Font", "Font", "Atlases/Font", 0f, 0f);
			Futile.atlasManager.LoadFont("Font_Small", "Font_Small", "Atlases/Font_Small", 0f, 0f);
			Futile.atlasManager.LoadFont("Font_Game_Over", "Font_Game_Over", "Atlases/Font_Game_Over", 0f, 0f);
		}
		Futile.atlasManager.LoadFont("Font_Bouy", "Font_Bouy", "Atlases/Font_Bouy", 0f, 0f);
		Futile.atlasManager.LoadFont("Font_Score", "Font_Score", "Atlases/Font_Score", 0f, 0f);
		Futile.atlasManager.LoadFont("Font_Roboto", "Font_Roboto", "Atlases/Font_Roboto", 0f, 0f);
		MessageBar messageBar = MessageBar.instance;
		FishMain.stageMessageBar.AddChild(messageBar);
		FishThemes.instance.Load();
		FishItems.instance.Load();
		FishHats.instance.Load();
		Stats.instance.Load();
		Challenges.instance.Load();
		ShopData.instance.Load();
		Boosts.instance.Load();
		LocalAchievements.instance.Load();
		DailyChallenge.instance.Load();
		// Both sound groups follow the one sound-effects setting: volume 0 when it is off, 1 when
		// it is on.
		SoundPlayer.instance.SetVolume("Sound FXs", (!Settings.instance.soundFxOn) ? 0f : 1f);
		SoundPlayer.instance.SetVolume("Voices", (!Settings.instance.soundFxOn) ? 0f : 1f);
		AudioController.EnableMusic(Settings.instance.musicOn);
		PlayerPrefs.SetInt(LoadingPage._key_last_version_played, Defines.VERSION);
		// Only the first run records its version. Later runs keep that value, while the
		// last-played key is overwritten every time.
		if (!PlayerPrefs.HasKey(LoadingPage._key_first_version_played))
		{
			PlayerPrefs.SetInt(LoadingPage._key_first_version_played, Defines.VERSION);
		}
		PlayerPrefs.Save();
	}
	
	public override void HandleUpdate()
	{
		LoadingPageTypes type = this._type;
		if (type != LoadingPageTypes.Startup)
		{
			if (type == LoadingPageTypes.Reload)
			{
				// FishMain.time is added every frame, so the thresholds below (0.25, 0.75, then 1)
				// are in that time unit.
				this._time += FishMain.time;
				if (!this._unloadingDone && this._time > 0.25f)
				{
					this.UnloadResources();
					this._unloadingDone = true;
				}
				if (this._unloadingDone && !this._loadingDone && this._time > 0.75f)
				{
					this.ReloadResources();
					this._loadingDone = true;
				}
				if (this._loadingDone && this._time > 1f)
				{
					// UnloadResources emptied stageMessageBar, so the message bar is put back
					// before leaving.
					FishMain.stageMessageBar.AddChild(MessageBar.instance);
					FishMain.instance.GoToPage(this._destinationPage);
				}
			}
		}
		else
		{
			this._time += FishMain.time;
			if (!this._loadingDone && this._time > 0.75f)
			{
				this.LoadResources();
				LocalAchievements.instance.Check(true);
				this._loadingDone = true;
			}
			// This check is not gated on _loadingDone. If one frame pushes _time from 0.7 to 1.1,
			// the block above still loads first in the same call.
			if (this._time > 1f)
			{
				FishMain.instance.MarkCorners();
				FishMain.instance.GoToPage(this._destinationPage);
			}
		}
	}
}
