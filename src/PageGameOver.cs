/*
 * Runs the screen after a run in two states. In Challenges it builds up to three challenge
 * markers, collects one star source for each difficulty point of every newly completed challenge,
 * and lets HandleUpdate fly those stars one at a time into the level marker. CollectStar adds each
 * landed star to Stats and may raise the level. When no stars are left while the marker is
 * collecting, ShowResults starts new challenges, saves and checks achievements, and switches to
 * Results. In Results, sub-pages rotate automatically every few seconds or through the arrow
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;

// After a run: the challenges' stars fly to the level gauge, then the results slide in
public class PageGameOver : Page
{
	private const float STAR_FLIGHT_TIME = 0.5f;
	private const float SUB_PAGE_TIME = 5.0f;

	private WaterBackground _background;

	private LevelMarker _levelMarker;
	private FSpacer _challengeContainer;
	/// <summary>
	/// Holds one entry for each star still to fly; a marker appears as many times as its
	/// challenge's difficulty.
	/// </summary>
	private List<ChallengeMarker> _starSources = new List<ChallengeMarker>();
	/// <summary>
	/// True while a star is in flight; HandleUpdate waits on it so stars fly one at a time.
	/// </summary>
	private bool _starFlying;
	private float _levelWaitTimer;

	private List<int> _subPageTypes = new List<int>();
	private GameOverTips _tip;
	private GameOverSubPage _subPage;
	private int _subPageIdx;
	private float _subPageTimer;

	private FButton _buttonQuit;
	private FButton _buttonPlay;
	private FButton _buttonShop;
	private FButton _buttonPrev;
	private FButton _buttonNext;

	private PageGameOverStates _state;

	public PageGameOver() : base(PageTypes.GameOverPage)
	{
	}

	public override void Start()
	{
		Futile.atlasManager.LoadAtlas("Atlases/Page_Game_Over");

		_background = new WaterBackground();
		AddChild(_background);

		_bottomY = -Futile.screen.halfHeight;
		_topY = _bottomY + _background.height;

		_challengeContainer = new FSpacer(FSpacerType.Vertical, false);
		_challengeContainer.spacing = Defines.GUI_SPACING;
		for (int i = 0; i < 3; i++)
		{
			Challenge challenge = Challenges.instance.GetActiveChallenge(i);
			if (challenge != null)
			{
				ChallengeMarker marker = new ChallengeMarker(challenge, false, true);
				marker.badge.AddStars();
				_challengeContainer.AddChild(marker);

				// Marking the challenge processed here keeps its stars from being awarded again on
				// a later visit.
				if (challenge.completed && !challenge.processed)
				{
					marker.SetState(ChallengeMarkerStates.Filling);
					for (int star = 0; star < challenge.difficulty; star++) _starSources.Add(marker);
					challenge.processed = true;
				}
				else
				{
					marker.SetState(ChallengeMarkerStates.Idle_Full);
				}
			}
		}
		_challengeContainer.scale = 0.8f;
		_challengeContainer.y = Defines.GUI_SPACING * 6;
		AddChild(_challengeContainer);

		_levelMarker = new LevelMarker();
		AddChild(_levelMarker);

		// Sub-pages 0 to 3 are always shown; 4 is a tip, added only when no purchase was made or
		// the coin doubler is off.
		_subPageTypes.AddRange(new int[] { 0, 1, 2, 3 });
		if (PlayerPrefs.GetInt("HasMadePurchase", 0) == 0 || !Settings.instance.coinDoublerEnabled)
		{
			// With no purchase the tip is Remove_Ads, even when the doubler is off; Double_Clams
			// shows only for buyers without the doubler.
			_tip = PlayerPrefs.GetInt("HasMadePurchase", 0) == 0 ? GameOverTips.Remove_Ads : GameOverTips.Double_Clams;
			_subPageTypes.Add(4);
		}

		AddButtons();

		_state = PageGameOverStates.Challenges;

		base.Start();
	}

	public override void Begin()
	{
		Bank.instance.position = BankPositions.Upper_Right;
		Bank.instance.Show(false);

		base.Begin();
	}

	public override void Destroy()
	{
		StopListening();

		// The stars that have not flown yet count all the same
		for (int i = 0; i < _starSources.Count; i++) CollectStar();

		Futile.atlasManager.UnloadAtlas("Atlases/Page_Game_Over");

		base.Destroy();
	}

	private void AddButtons()
	{
		_buttonQuit = new FButtonScale("Button_Quit");
		_buttonQuit.x = -Futile.screen.halfWidth + _buttonQuit.sprite.width * 0.5f + Defines.GUI_SPACING;
		_buttonQuit.y = Futile.screen.halfHeight - _buttonQuit.sprite.height * 0.5f - Defines.GUI_SPACING;
		_buttonQuit.rotation = 90.0f;
		AddChild(_buttonQuit);

		FSpacer buttonContainer = new FSpacer(FSpacerType.Vertical, false);
		buttonContainer.spacing = Defines.GUI_SPACING * 2;
		_buttonPlay = Effects.CreateBigButton("Button_Green", TextManager.GetInstance().GetText("GAME_OVER_PLAY_AGAIN"));
		buttonContainer.AddChild(_buttonPlay);
		_buttonShop = Effects.CreateBigButton("Button_Blue", TextManager.GetInstance().GetText("SHOP"));
		buttonContainer.AddChild(_buttonShop);
		buttonContainer.x = Futile.screen.halfWidth - buttonContainer.halfWidth - Defines.GUI_SPACING * 2;
		AddChild(buttonContainer);

		// The arrow buttons are created and listened to here but only added to the page by
		// ShowResults.
		_buttonPrev = new FButtonScale("Button_Arrow_Left", 10);
		_buttonPrev.x = -Futile.screen.halfWidth * 0.65f;
		_buttonPrev.y = _challengeContainer.y;
		_buttonNext = new FButtonScale("Button_Arrow_Right", 10);
		_buttonNext.x = Futile.screen.halfWidth * 0.35f;
		_buttonNext.y = _challengeContainer.y;

		StartListening();
	}

	private void StartListening()
	{
		_buttonQuit.SignalRelease += HandleButtonRelease;
		_buttonPlay.SignalRelease += HandleButtonRelease;
		_buttonShop.SignalRelease += HandleButtonRelease;
		_buttonPrev.SignalRelease += HandleButtonRelease;
		_buttonNext.SignalRelease += HandleButtonRelease;
	}

	private void StopListening()
	{
		_buttonQuit.SignalRelease -= HandleButtonRelease;
		_buttonPlay.SignalRelease -= HandleButtonRelease;
		_buttonShop.SignalRelease -= HandleButtonRelease;
		_buttonPrev.SignalRelease -= HandleButtonRelease;
		_buttonNext.SignalRelease -= HandleButtonRelease;
	}

	private void HandleButtonRelease(FButton button)
	{
		if (button == _buttonQuit)
		{
			FishMain.instance.GoToPage(PageTypes.TitlePage);
		}
		else if (button == _buttonPlay)
		{
			FishMain.instance.GoToPage(PageTypes.GamePage);
		}
		else if (button == _buttonShop)
		{
			FishMain.instance.GoToPage(PageTypes.ShopPage);
		}
		else if (button == _buttonPrev)
		{
			ShowSubPage(_subPageIdx - 1, false);
		}
		else if (button == _buttonNext)
		{
			ShowSubPage(_subPageIdx + 1, true);
		}
	}

	// One star flies from its challenge to the gauge; when it lands the gauge and the level take it
	private void FlyStar(ChallengeMarker marker)
	{
		Vector2 from = marker.badge.LocalToOther(Vector2.zero, this);
		Vector2 to = _levelMarker.GetCollectPoint();

		FSprite star = new FSprite("Challenge_Star");
		star.x = from.x;
		star.y = from.y;
		AddChild(star);

		_starFlying = true;
		SoundPlayer.instance.PlaySound("Woosh_Air");
		// StarLanded runs when the tween completes and clears _starFlying, letting HandleUpdate
		// send the next star.
		Go.to(star, STAR_FLIGHT_TIME, new TweenConfig().floatProp("x", to.x).floatProp("y", to.y).setEaseType(EaseType.SineInOut).onComplete(StarLanded));
	}

	private void StarLanded(AbstractTween tween)
	{
		((FNode)((Tween)tween).target).RemoveFromContainer();
		_starFlying = false;

		_levelMarker.AddStar();
		CollectStar();
	}

	private void CollectStar()
	{
		// Each star is counted first; when the count reaches the level's need, it resets to zero
		// and the level goes up.
		Stats.instance.starsCollected++;

		int level = Stats.instance.level;
		// The need is read for the level before the increment, so at level 3 it uses
		// GetNrOfStarsNeededToPassLevel(3).
		if (Stats.instance.starsCollected >= Stats.instance.GetNrOfStarsNeededToPassLevel(level))
		{
			Stats.instance.starsCollected = 0;
			Stats.instance.level++;

			// A boost unlocked at the new level is marked as new, without duplicates; if none
			// unlocks, coins for the level just passed are paid instead.
			Boost boost = Boosts.instance.GetUnlockedBoostForLevel(level + 1);
			if (boost != null)
			{
				if (!Stats.instance.newBoost.Contains(boost.boostId)) Stats.instance.newBoost.Add(boost.boostId);
			}
			else
			{
				Stats.instance.coinsBalance += (uint)Stats.instance.GetLevelReward(level);
			}
		}
		// Saving after every star keeps Stats in step even if the page is left mid-flight.
		Stats.instance.Save();
	}

	// The challenges are done with: new ones take the place of the processed ones, and the results show
	private void ShowResults()
	{
		Challenges.instance.StartNewChallenges();
		Challenges.instance.Save();
		Stats.instance.Save();
		LocalAchievements.instance.Check(false);

		// The challenge container fades out and is removed, but its y is still read to place the
		// sub-pages.
		Go.to(_challengeContainer, 0.3f, new TweenConfig().floatProp("alpha", 0).removeWhenComplete());
		AddChild(_buttonPrev);
		AddChild(_buttonNext);

		// Starting from -1 lets the first ShowSubPage open page 0.
		_subPageIdx = -1;
		ShowSubPage(0, true);
		_state = PageGameOverStates.Results;
	}

	private void ShowSubPage(int idx, bool fromRight)
	{
		if (_subPage != null) _subPage.Hide(fromRight);

		// The index wraps both ways; with 5 types, -1 becomes 4 and 5 becomes 0.
		_subPageIdx = (idx + _subPageTypes.Count) % _subPageTypes.Count;
		_subPage = new GameOverSubPage(_subPageTypes[_subPageIdx], _tip);
		_subPage.x = -Futile.screen.halfWidth * 0.15f;
		_subPage.y = _challengeContainer.y;
		AddChild(_subPage);
		_subPage.Show(0.2f, fromRight);

		// Any change of page, manual or automatic, restarts the auto-advance timer.
		_subPageTimer = SUB_PAGE_TIME;
	}

	public bool InStatsPage()
	{
		return _state == PageGameOverStates.Results;
	}

	public override void HandleUpdate()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape first closes open bank dialogs and leaves the page only when none are open.
			if (Bank.instance.isBankOpen)
			{
				Bank.instance.HideDialogs();
			}
			else
			{
				FishMain.instance.GoToPage(PageTypes.TitlePage);
			}
		}

		switch (_state)
		{
		case PageGameOverStates.Challenges:
			// Nothing advances while a star is flying, not even the wait timer.
			if (_starFlying) break;

			if (_levelMarker.state == LevelMarkerStates.Wait)
			{
				// In Wait the level marker is held for 1.5 seconds, then told to continue.
				_levelWaitTimer += FishMain.time;
				if (_levelWaitTimer > 1.5f)
				{
					_levelWaitTimer = 0;
					_levelMarker.Continue();
				}
			}
			else if (_levelMarker.state == LevelMarkerStates.Collecting)
			{
				// The next star flies only while the marker is collecting; when none are left the
				// results are shown once, since ShowResults leaves this state.
				if (_starSources.Count > 0)
				{
					FlyStar(_starSources[0]);
					_starSources.RemoveAt(0);
				}
				else
				{
					ShowResults();
				}
			}
			break;
		case PageGameOverStates.Results:
			_subPageTimer -= FishMain.time;
			// Each sub-page stays SUB_PAGE_TIME seconds before the next one slides in from the
			// right.
			if (_subPageTimer <= 0) ShowSubPage(_subPageIdx + 1, true);
			break;
		}
	}

	private enum PageGameOverStates
	{
		Challenges,
		Results
	}
}
