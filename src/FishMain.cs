using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FishMain : MonoBehaviour
{
    public delegate void LoadURLSucces( string text );
    public delegate void LoadURLFailed( string error );
    
    [System.NonSerialized]
	public static FishMain instance;
	public static float time = 0;
	
	public static FShader backgroundShader;
	
	private PageTypes _currentPageType;
	private Page _currentPage;
	private Transition _transition;
	
	public static FStage stagePages;
	public static FStage stageBackgroundSolid;
	public static FStage stageBackground;
	public static FStage stageParticles;
	public static FStage stageGame;
	public static FStage stageForeground;
	public static FStage stageGui;
	public static FStage stageBank;
	public static FStage stageMessageBar;
	public static FStage stageBorder;

	FDebugFrameRateGraph _fpsCounter;

	FSprite _markerUL;
	FSprite _markerUR;
	FSprite _markerBR;
	FSprite _markerBL;

	private const string CHARTBOOST_APP_ID_IOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	private const string CHARTBOOST_APP_SIGNATURE_IOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	public const string FLURRY_CODE_ANDROID = "YOUR_FLURRY_CODE_ANDROID";
	public const string FLURRY_CODE_IOS = "YOUR_FLURRY_CODE_IOS";
	private const string VUNGLE_APP_ID_IOS = "YOUR_VUNGLE_APP_ID_IOS";
	private const string VUNGLE_APP_ID_ANDROID = "YOUR_VUNGLE_APP_ID_ANDROID";

	public void LoadURL(string url, LoadURLSucces succesMethod, LoadURLFailed failedMethod) 
	{
		var www = new WWW(url);
		StartCoroutine(WaitForRequest(www, succesMethod, failedMethod));
	}

	IEnumerator WaitForRequest(WWW www, LoadURLSucces succesMethod, LoadURLFailed failedMethod)
	{
		// wait until the download is done
		yield return www;
		
		// check for errors
		if (www.error == null)
		{
			if (succesMethod != null) 
			{
				succesMethod(www.text);
			}
		} 
		else 
		{
			if (failedMethod != null)
			{
				failedMethod(www.error);
			}
		}
	}

	private void Start()
	{
		SoundPlayer.instance.Init();
		SoundPlayer.instance.SetSoundVolume(Defines.SOUND_VOLUME);
		instance = this;

#if UNITY_ANDROID
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass noodlenews = new AndroidJavaClass("com.zalmevel.noodlenews.NoodleNews");
		noodlenews.CallStatic( "init", currentActivity );
#endif

		PreloadAdPlacements();

		var params_ = new FutileParams(true,true,false,false);
		params_.AddResolutionLevel(480f, 1f, 1f, "_Scale1");
		params_.AddResolutionLevel(960f, 2f, 2f, "_Scale2");
		params_.AddResolutionLevel(1136f, 2f, 2f, "_Scale2");			// iphone 5
		params_.AddResolutionLevel(1024f, 2f, 2f, "_Scale2");			// ipad 3

		UnityEngine.Debug.Log("" + SystemInfo.deviceModel);

		if (SystemInfo.deviceModel != "Amazon KFTHWA" && 
			SystemInfo.deviceModel != "Amazon KFTHWI" && 
			SystemInfo.deviceModel != "Amazon KFAPWA" && 
			SystemInfo.deviceModel != "Amazon KFAPWI" && 
			MaxGLTextureSize.Get() >= 4096f)
		{
			params_.AddResolutionLevel(1920f, 4f, 4f, "_Scale4");
		}
		SetupQualityLevel(params_);
		
		ScoresAndAchievementsManager.instance.Start();
		StoreManager.instance.Start();
		
		Futile.instance.shouldTrackNodesInRXProfiler = false;
		Futile.instance.Init(params_);

		Futile.screen.SignalResize += HandleResize;

		Futile.atlasManager.LoadAtlas("Atlases/Loading");
		Futile.atlasManager.LoadAtlas("Atlases/Corners");

		Futile.AddStage(stagePages = new FStage("pages"));
		Futile.AddStage(stageBackgroundSolid = new FStage("backgroundSolid"));
		Futile.AddStage(stageBackground = new FStage("background"));
		Futile.AddStage(stageParticles = new FStage("particles"));
		Futile.AddStage(stageGame = new FStage("game"));
		Futile.AddStage(stageForeground = new FStage("foreground"));
		Futile.AddStage(stageGui = new FStage("gui"));
		Futile.AddStage(stageBank = new FStage("bank"));
		Futile.AddStage(stageMessageBar = new FStage("messageBar"));
		Futile.AddStage(stageBorder = new FStage("border"));
		
		backgroundShader = FShader.CreateShader("Background", Shader.Find("SmallFry/Background"));

		GoToPage(PageTypes.LoadingPage);

		UniRate.Instance.messageTitle = TextManager.GetInstance().GetText("RATE_TITLE");
		UniRate.Instance.message = TextManager.GetInstance().GetText("RATE_MESSAGE");
		UniRate.Instance.rateButtonLabel = TextManager.GetInstance().GetText("RATE_BUTTON_RATE");
		UniRate.Instance.cancelButtonLabel = TextManager.GetInstance().GetText("RATE_BUTTON_CANCEL");
		UniRate.Instance.remindButtonLabel = TextManager.GetInstance().GetText("RATE_BUTTON_LATER");

		Debug.Log("Robin - initializing flurry & chartboost in Start()");
		FlurryAndroid.onStartSession(FLURRY_CODE_ANDROID, true, true);
		Chartboost.CBBinding.init();
	}

	public void MarkCorners()
	{
		if (_markerUL != null) return;

		_markerUL = new FSprite("CornerUL");
		_markerUL.anchorX = 0;
		_markerUL.anchorY = 1;
		stageBorder.AddChild(_markerUL);

		_markerUR = new FSprite("CornerUR");
		_markerUR.anchorX = 1;
		_markerUR.anchorY = 1;
		stageBorder.AddChild(_markerUR);

		_markerBR = new FSprite("CornerBR");
		_markerBR.anchorX = 1;
		_markerBR.anchorY = 0;
		stageBorder.AddChild(_markerBR);

		_markerBL = new FSprite("CornerBL");
		_markerBL.anchorX = 0;
		_markerBL.anchorY = 0;
		stageBorder.AddChild(_markerBL);

		HandleResize(false);

		_markerUL.color = NMMath.GetColorFromHex(0x000000);
		_markerUR.color = NMMath.GetColorFromHex(0x000000);
		_markerBR.color = NMMath.GetColorFromHex(0x000000);
		_markerBL.color = NMMath.GetColorFromHex(0x000000);
	}

	private void PreloadAdPlacements()
	{
		Chartboost.CBBinding.cacheInterstitial("PageTitle");
		Chartboost.CBBinding.cacheInterstitial("PageGameOver");
		Chartboost.CBBinding.cacheInterstitial("Wake");
		Chartboost.CBBinding.cacheMoreApps();
	}
	
	private void TryInterstitial( string placement ) {
		if(PlayerPrefs.GetInt("HasMadePurchase",0) < 1 && PlayerPrefs.GetInt("NrOfSessions",0) > 3)
		{
			double now = (System.DateTime.UtcNow - System.DateTime.MinValue).TotalSeconds;
			double lastAdTime = System.Convert.ToDouble(PlayerPrefs.GetString("LastAdShownTime","0"));
			Debug.Log("Last ad shown at " + lastAdTime);
			if((now - lastAdTime) > 180)
			{
				Debug.Log("Attempting to display ad (" + placement + ")!");
				if(Chartboost.CBBinding.hasCachedInterstitial( placement ))
				{
					Chartboost.CBBinding.showInterstitial( placement );
					AdShown( placement );
				}
			}
			else
			{
				Debug.Log("NOT Attempting to display ad -- waiting a bit longer");
			}
			
			if(!Chartboost.CBBinding.hasCachedInterstitial( placement ))
			{
				Chartboost.CBBinding.cacheInterstitial(placement);
			}  
		}
	}
	
	
	public void GoToPage(PageTypes pageType)
	{
		if(_currentPageType == pageType || _transition != null) return;
		
		if(_currentPageType != PageTypes.LoadingPage)
			Bank.instance.Hide();
		
		Page page = null;
		
		switch (pageType)
		{
		case PageTypes.LoadingPage:
			if (_currentPageType == PageTypes.None)
			{
				page = new LoadingPage(LoadingPageTypes.Startup, PageTypes.TitlePage);
			}
			else
			{
				page = new LoadingPage(LoadingPageTypes.Reload, _currentPageType);
			}
			break;
		case PageTypes.TitlePage:
		{
			if (AudioController.IsPlaying("Menu") == false)
				SoundPlayer.instance.PlayMusic("Menu",0f);

			TryInterstitial("PageTitle");
			
			page = new PageTitle();
			break;
		}
		case PageTypes.SettingsPage:		page = new PageSettings(); break;
		case PageTypes.ShopPage:			page = new PageShop(); break;
		case PageTypes.GamePage:
		{
			SoundPlayer.instance.StopMusic();

			Stats.instance.ResetForNewGame();
			Challenges.instance.StartNewChallenges();
			
			page = new PageGame();
			break;
		}
		case PageTypes.GameOverPage:
		{
			TryInterstitial("PageGameOver");
			page = new PageGameOver();
			break;
		}
		case PageTypes.PageTest: {
			Chartboost.CBBinding.showInterstitial("PageTest");
			page = new PageTest();
			break;
		}
		}
		
		if(page != null)
		{
			if(_currentPage == null)
			{
				_transition = new TransitionCrossFade(_currentPage, page, Color.black, false);
			}
			else
			{
			    bool shouldSlide = true;
                
                shouldSlide = false;
				if (shouldSlide)
				{
					if ((_currentPage.type == PageTypes.TitlePage && pageType == PageTypes.ShopPage) ||
						(_currentPage.type == PageTypes.TitlePage && pageType == PageTypes.SettingsPage))
					{
						_transition = new TransitionSlideUp(_currentPage, page, true);
					}
					else if ((_currentPage.type == PageTypes.ShopPage && pageType == PageTypes.TitlePage) ||
							(_currentPage.type == PageTypes.SettingsPage && pageType == PageTypes.TitlePage))
					{
						_transition = new TransitionSlideDown(_currentPage, page, false);
					}
					else
					{
						_transition = new TransitionCrossFade(_currentPage, page, Color.black, Settings.instance.showLoadingMessage);
					}
				}
				else
				{
					_transition = new TransitionCrossFade(_currentPage, page, Color.black, Settings.instance.showLoadingMessage);
				}
			}

			stageBorder.AddChild(_transition);
			
			_currentPageType = pageType;
			_currentPage = page;
		}
	}

	public void AddFpsCounter()
	{
		if (_fpsCounter == null)
		{
			_fpsCounter = new FDebugFrameRateGraph();
			_fpsCounter.x = -Futile.screen.halfWidth;
			_fpsCounter.y = -Futile.screen.halfHeight;
			stageBorder.AddChild(_fpsCounter);
		}
	}

	public void HandleResize(bool wasResizedDueToOrientationChange)
	{
		if (!wasResizedDueToOrientationChange)
		{
			if (_markerUL != null)
			{
				_markerUL.x = -Futile.screen.halfWidth;
				_markerUL.y = Futile.screen.halfHeight;

				_markerUR.x = Futile.screen.halfWidth;
				_markerUR.y = Futile.screen.halfHeight;

				_markerBR.x = Futile.screen.halfWidth;
				_markerBR.y = -Futile.screen.halfHeight;

				_markerBL.x = -Futile.screen.halfWidth;
				_markerBL.y = -Futile.screen.halfHeight;
			}
		}
	}
	
	void Update () 
	{
		FishMain.time = Time.smoothDeltaTime;

		DailyChallenge.instance.Update(time);
		
		if(_currentPageType != PageTypes.LoadingPage)
		{
			MessageBar.instance.Update(time);
			Bank.instance.Update(time);
		}
		
		if(_transition != null) 
		{
			_transition.Update(time);
			
			if(_transition.done == true)
			{
				if(_transition.totalTime > 2.0f)
				{
					Settings.instance.showLoadingMessage = true;
				}
				
				_transition.RemoveFromContainer();
				_transition = null;
				Futile.instance.ForceGarbageCollectionNextUpdate();
			}
		}

	}
	
	private void FixedUpdate()
	{
	}

	void OnApplicationQuit()
	{
		if ( _currentPageType != PageTypes.LoadingPage && _currentPageType != PageTypes.LoadingPage)
		{
			Stats.instance.Save();
			Settings.instance.Save();
			Challenges.instance.Save();
			ShopData.instance.Save();
			Boosts.instance.Save();

			DailyChallenge.instance.Save();
		}

	}

	void OnEnable()
	{
		int nrOfSessions = PlayerPrefs.GetInt("NrOfSessions",0);
		nrOfSessions++;
		PlayerPrefs.SetInt("NrOfSessions",nrOfSessions);
		Debug.Log("NrOfSessions: " + nrOfSessions);

		UniRate.Instance.ShouldUniRatePromptForRating += ShouldUniRatePromptForRating;


		VideoAdManager.instance.Init(VUNGLE_APP_ID_IOS, VUNGLE_APP_ID_ANDROID);

	}

	private void AdShown( string placement )
	{
		PlayerPrefs.SetString("LastAdShownTime", System.Convert.ToString((System.DateTime.UtcNow - System.DateTime.MinValue).TotalSeconds) );
		Debug.Log ("AD WAS SHOWN " + placement + " time:" + PlayerPrefs.GetString("LastAdShownTime"));
	}
	
	private void AdShown( int hash )
	{
		AdShown( System.Convert.ToString( hash ) );
	}

	void openedPH(int session)
	{
	}

	void OnDisable()
	{
	}

	void notificationRegistered()
	{
		UnityEngine.Debug.Log("REGISTERED FOR APPLE NOTIFICATION SERVICE");
	}

	void notificationRegisterFailed(int code, string message)
	{
		UnityEngine.Debug.Log("!!FAILED!! TO REGISTER FOR APPLE NOTIFICATION SERVICE (" + code + ": " + message + ")");
	}

	private class StoredNotification
	{
		public string alertBody;
		public string url;
		public int contentHash;
      	public Dictionary<string, string> userInfo;
	}

	private bool ShouldUniRatePromptForRating()
	{
		if( _currentPageType == PageTypes.GameOverPage )
		{
			PageGameOver gameOver = (PageGameOver)_currentPage;
			return gameOver.InStatsPage();
		}
		else
		{
			return false;
		}
	}


	void OnApplicationPause( bool pauseStatus ) 
	{ 
		if( _currentPageType == PageTypes.GamePage )
		{
			PageGame game = (PageGame)_currentPage;
			game.Pause();
		}

		if( _currentPageType == PageTypes.GameOverPage )
		{
			if( Stats.instance.level >= Defines.DAILY_CHALLENGE_START_LEVEL && pauseStatus == false ) 
			{
				DailyChallenge.instance.RefreshRemoteTime();
			}
		}
	
		if( pauseStatus == true && (_currentPageType != PageTypes.LoadingPage && _currentPageType != PageTypes.LoadingPage) )
		{
			Stats.instance.Save();
			Settings.instance.Save();
			Challenges.instance.Save();
			ShopData.instance.Save();
			Boosts.instance.Save();

			DailyChallenge.instance.Save();
		}

		if( pauseStatus == false )
		{
			int nrOfSessions = PlayerPrefs.GetInt("NrOfSessions",0);
			nrOfSessions++;
			PlayerPrefs.SetInt("NrOfSessions",nrOfSessions);
			Debug.Log("NrOfSessions: " + nrOfSessions);

			Debug.Log("Robin - initializing chartboost in OnApplicationPause()");
			Chartboost.CBBinding.init();

			TryInterstitial("Wake");
		}
	} 

	public void ClearStages()
	{
		Futile.stage.renderer.Clear();

		stageBackground.renderer.Clear();
		stageBackgroundSolid.renderer.Clear();
		stageBank.renderer.Clear();
		stageBorder.renderer.Clear();
		stageForeground.renderer.Clear();
		stageGame.renderer.Clear();
		stageGui.renderer.Clear();
		stageMessageBar.renderer.Clear();
		stagePages.renderer.Clear();
		stageParticles.renderer.Clear();
	}

	private void SetupQualityLevel( FutileParams fparams ) {
		fparams.targetFrameRate = 60;

		Settings.instance.qualityLevel = QualityLevel.High;

				Settings.instance.qualityLevel = QualityLevel.High; 
	}	
}
