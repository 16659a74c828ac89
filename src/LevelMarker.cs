using System;
using UnityEngine;
	
/// <summary>
/// Drives the level-progress badge through a timed state machine. Stars fill a wipe bar until the
/// target is met. The badge then shakes, flies to the reward position, bumps to the next level
/// number and reveals the reward. It waits for Continue, then returns to the bottom and reloads the
/// targets for the new level.
/// </summary>
public class LevelMarker : FContainer
{
	private FWipeSprite _progressEmpty;
	private FWipeSprite _progressFull;
	private FSprite _shine1;
	private FSprite _shine2;
	private FContainer _particleContainer;
	private FSprite _background;
	private FSprite _background2;
	
	private FLabel _levelUpLabel;
	private FLabel _rewardLabel;
	private FSpacer _spacer;
	
	private FLabel _headerLabel;
	private FLabel _levelLabel;
	
	private FSpacer _rewardSpacer;
	private FSprite _rewardBadge;
	private FLabel _rewardAmountLabel;
	private FLabel _rewardSubText;
	
	/// <summary>
	/// Zero-based level index; the badge always displays _currentLevel + 1, and reward and boost
	/// lookups use the next level.
	/// </summary>
	private int _currentLevel;
	private int _starsCollected;
	private int _starsNeeded;
	
	private LevelRewardTypes _rewardType;
	private int _rewardAmount;
	
	private Boost _rewardBoost;
	private int _rewardBoostPower;
	
	/// <summary>
	/// Target fill fraction in 0..1. UpdateProgress sets it and Update eases the wipe toward it.
	/// </summary>
	private float _progressDest;
	/// <summary>
	/// Badge position while collecting; MoveToCenter and MoveToBottom interpolate between this and
	/// _rewardPos.
	/// </summary>
	private Vector2 _collectPos;
	private Vector2 _rewardPos;
	private Vector2 _backgroundPos;
	
	/// <summary>
	/// Each timed state counts _stateProgress from 0 up to 1, then resets it to 0 when handing over
	/// to the next state.
	/// </summary>
	private LevelMarkerStates _state;
	private float _stateProgress;
	
	private ParticleSystems _particleSystem;
	private ParticleEmitter _sprayEmitter;
	
	public LevelMarker ()
	{
		// Snapshot of the stats at construction; later changes to Stats are read again only at the
		// end of MoveToBottom.
		_currentLevel = Stats.instance.level;
		_starsCollected = Stats.instance.starsCollected;
		_starsNeeded = Stats.instance.GetNrOfStarsNeededToPassLevel(_currentLevel);
		
		// A boost unlocked by reaching the next level takes priority; otherwise the reward falls
		// back to coins.
		_rewardBoost = Boosts.instance.GetUnlockedBoostForLevel(_currentLevel + 1);
		
		if(_rewardBoost != null)
		{
			_rewardType = LevelRewardTypes.Boost;
			// The power index one step above the boost's current power picks both the badge sprite
			// suffix and the description entry; for example, power -1 gives suffix "_0" and
			// descriptions[0].
			_rewardBoostPower = _rewardBoost.power + 1;
			_rewardAmount = 0;
		}
		else
		{
			_rewardType = LevelRewardTypes.Coins;
			_rewardAmount = Stats.instance.GetLevelReward(_currentLevel);
		}
		
		_progressEmpty = new FWipeSprite("Progress_Level_Empty");
		AddChild(_progressEmpty); 
		
		_progressFull = new FWipeSprite("Progress_Level_Full");
		AddChild(_progressFull);
		
		_shine1 = new FSprite("Rays");
		_shine1.alpha = 0;
		_shine1.color = NMMath.GetColorFromHex(0xFFFF7D);
		_shine1.shader = FShader.Additive;
		_shine1.scale = 3.5f;
		_shine1.isVisible = false;
		AddChild(_shine1);
		
		_shine2 = new FSprite("Rays");
		_shine2.alpha = 0;
		_shine2.color = NMMath.GetColorFromHex(0xFFFF7D);
		_shine2.shader = FShader.Additive;
		_shine2.scale = 3.5f;
		_shine2.isVisible = false;
		AddChild(_shine2);
		
		AddChild(_particleContainer = new FContainer());
		
		_background = new FSprite("Level_Background");
		// Sets the background just right of the progress bar, overlapping it by one unit; with bar
		// width 200 and background width 80, x = 100 + 40 - 1 = 139.
		_background.x = _progressEmpty.width * 0.5f + _background.width * 0.5f - 1;
		AddChild(_background);
		
		_background2 = new FSprite("Level_Background");
		_background2.x = _progressEmpty.width * 0.5f + _background.width * 0.5f - 1;
		_background2.shader = FShader.Additive;
		_background2.alpha = 0;
		AddChild(_background2);
		
		_levelUpLabel = new FLabel("Font_Game_Over", TextManager.GetInstance().GetText("GAME_OVER_LEVEL_UP"));
		_levelUpLabel.anchorY = 0;
		_levelUpLabel.x = _background.x;
		_levelUpLabel.y = _background.height * 0.5f;
		// Starts at scale 0, like the reward label and reward spacer, so ShowReward can grow it in
		// and MoveToBottom can shrink it back.
		_levelUpLabel.scale = 0;
		AddChild(_levelUpLabel);
		
		_rewardLabel = new FLabel("Font_Small", TextManager.GetInstance().GetText("GAME_OVER_REWARD"));
		_rewardLabel.anchorY = 1;
		_rewardLabel.x = _background.x;
		_rewardLabel.y = _background.height * - 0.55f;
		_rewardLabel.scale = 0;
		AddChild(_rewardLabel);
		
		_rewardSpacer = new FSpacer(FSpacerType.Horizontal);
		_rewardSpacer.scale = 0;
		
		if(_rewardType == LevelRewardTypes.Boost)
		{
			_rewardBadge = new FSprite(_rewardBoost.element + "_" + _rewardBoostPower);
			_rewardBadge.scale = 0.75f;
			_rewardSpacer.spacing = Defines.GUI_SPACING;
		}
		else
		{
			_rewardBadge = new FSprite("Game_Over_Clam_Badge");
		}
		
		_rewardSpacer.AddChild(_rewardBadge);
		
		if(_rewardType == LevelRewardTypes.Boost)
		{
			// A negative power yields the "unlocked" wording. Only the extra_coins boost swaps the
			// description for a start-of-game selection hint.
			if(_rewardBoost.boostId == "extra_coins" && _rewardBoost.power < 0)
			{
				_rewardAmountLabel = new FLabel("Font", TextManager.GetInstance().GetText("BOOST_UNLOCKED") + " " + TextManager.GetInstance().GetText(_rewardBoost.name));
				_rewardSubText = new FLabel("Font_Small", TextManager.GetInstance().GetText("SELECT_BOOST_AT_START"));	
			}
			else if(_rewardBoost.power < 0)
			{
				_rewardAmountLabel = new FLabel("Font", TextManager.GetInstance().GetText("BOOST_UNLOCKED") + " " + TextManager.GetInstance().GetText(_rewardBoost.name));
				_rewardSubText = new FLabel("Font_Small", "(" + TextManager.GetInstance().GetText(_rewardBoost.descriptions[_rewardBoostPower]) + ")");
			}
			else
			{
				_rewardAmountLabel = new FLabel("Font", "Boost Upgrade: " + TextManager.GetInstance().GetText(_rewardBoost.name));
				_rewardSubText = new FLabel("Font_Small", "(" + TextManager.GetInstance().GetText(_rewardBoost.descriptions[_rewardBoostPower]) + ")");
			}
		}
		else
		{
			// Coin rewards get no sub text, so _rewardSubText stays null for the rest of this
			// marker's life.
			_rewardAmountLabel = new FLabel("Font", "x" + _rewardAmount.ToString("#,##0"));
		}
			
		_rewardSpacer.AddChild(_rewardAmountLabel);
		_rewardSpacer.UpdatePositions();
		_rewardSpacer.x = _rewardLabel.x;
		// Drops the badge row below the reward label by twice that label's text height.
		_rewardSpacer.y = _rewardLabel.y - (_rewardLabel.textRect.height * 2f);
		
		if(_rewardSubText != null)
		{
			_rewardSubText.y = -_rewardAmountLabel.y - (_rewardAmountLabel.textRect.height * 0.8f);
			_rewardSpacer.AddStaticChild(_rewardSubText);
		}
		
		AddChild(_rewardSpacer);
		
		_backgroundPos.x = _background.x;
		_backgroundPos.y = _background.y;
		
		_shine1.x = _background.x;
		_shine1.y = _background.y;
		
		_shine2.x = _background.x;
		_shine2.y = _background.y;
		
		_spacer = new FSpacer(FSpacerType.Vertical); 
		_spacer.spacing = -10;
		
		_headerLabel = new FLabel("Font", TextManager.GetInstance().GetText("GAME_OVER_LEVEL"));
		
		// Shrinks the header to fit inside the background with spacing on both sides; a 125-wide
		// text with maxWidth 100 gets scale 0.8.
		var maxWidth = _background.width - Defines.GUI_SPACING * 2f;
		
		if(_headerLabel.textRect.width > maxWidth)
		{
			_headerLabel.scale = maxWidth / _headerLabel.textRect.width;
		}
		
		_spacer.AddChild(_headerLabel);
		
		_levelLabel = new FLabel("Font_Game_Over", "" + (_currentLevel + 1));
		_spacer.AddChild(_levelLabel);
		
		_spacer.UpdatePositions();
		_spacer.x = _background.x;
		_spacer.y = _background.y - 2;
		
		AddChild(_spacer);
		
		_particleSystem = new ParticleSystems(88, 8);
		
		_collectPos.x = - _background.width * 0.5f;
		// heigth reads _background.height, so this has to follow the creation of _background.
		_collectPos.y = - Futile.screen.halfHeight + heigth * 0.5f + Defines.GUI_SPACING * 5;
		
		_rewardPos.x = - _background.width * 0.5f - _progressFull.width * 0.5f;
		_rewardPos.y = Defines.GUI_SPACING * 3;
		
		x = _collectPos.x;
		y = _collectPos.y;
		
		// Snaps the bar to the stored stars instead of animating it from empty.
		UpdateProgress(true);
		
		_state = LevelMarkerStates.Collecting;
		
		ListenForUpdate(Update);
	}
	
	/// <summary>
	/// Unregisters the update callback when the object is finalized.
	/// </summary>
	~LevelMarker()
	{
		RemoveListenForUpdate();
	}
	
	public void Reset ()
	{
	}

	/// <summary>
	/// Ignored in every state except Wait. It stops the spray started at the end of Bump and starts
	/// the trip back to the bottom.
	/// </summary>
	public void Continue()
	{
		if(_state == LevelMarkerStates.Wait)
		{
			_particleSystem.KillEmitter(_sprayEmitter);
			_sprayEmitter = null;
			
			_stateProgress = 0;
			_state = LevelMarkerStates.MoveToBottom;
		}
	}
	
	public void UpdateProgress(bool instant)
	{
		// Float division gives the fill fraction, capped at 1 for overflow; 3 of 4 stars gives
		// 0.75, and 5 of 4 gives 1.
		float progress = (float)_starsCollected / _starsNeeded;
		progress = Mathf.Min(progress, 1);
		
		if(instant)
		{
			_progressDest = progress;
			_progressFull.wipeLeftAmount = progress;
		}
		else
		{
			// Only the target changes here; Update animates the bar toward it frame by frame.
			_progressDest = progress;
		}
	}
	
	/// <summary>
	/// Has no state check, so every call counts a star. Reaching the target moves to Delay, which
	/// waits for the bar to finish filling.
	/// </summary>
	public void AddStar()
	{
		// The sparkle sits at the current fill edge, computed before the increment; with bar width
		// 200 and _progressDest 0.5, x = -100 + 100 = 0.
		Vector2 sparklePos = new Vector2(-_progressFull.width * 0.5f + _progressFull.width * _progressDest, _background.y);
		
		ParticleEmitter finalCoinEffect = _particleSystem.AddParticleEmitter("Coin_Sparkle", _particleContainer);
		finalCoinEffect.shader = FShader.Additive;
		Effects.InitEmitter_Level_Up_Reward_Sparkle(finalCoinEffect, sparklePos, 20);
		
		finalCoinEffect = _particleSystem.AddParticleEmitter("Sparkle3", _particleContainer);
		finalCoinEffect.shader = FShader.Additive;
		Effects.initEmitter_Star_Collect(finalCoinEffect, sparklePos, 5f);
		
		_starsCollected++;
		
		UpdateProgress(false);
		
		if(_starsCollected >= _starsNeeded)
		{
			_stateProgress = 0;
			_state = LevelMarkerStates.Delay;
		}
	}
	
	public Vector2 GetCollectPoint()
	{
		// Same fill-edge point as AddStar, shifted by the marker's own position into the parent's
		// coordinates, so callers can aim collected stars at it.
		return new Vector2(x - _progressFull.width * 0.5f + _progressFull.width * _progressDest, y + _background.y);
	}
	
	public void Update()
	{
		// Eases only upward. Lowering the bar needs a direct assignment, as ShowReward does when
		// it resets to 0.
		if(_progressFull.wipeLeftAmount < _progressDest)
		{
			_progressFull.wipeLeftAmount = NMMath.Merge(_progressFull.wipeLeftAmount, _progressDest, 1 * FishMain.time);
		}
		
		_shine1.rotation += FishMain.time * 8;
		_shine2.rotation -= FishMain.time * 4.5f;
		
		_particleSystem.Update(FishMain.time, 0, 0);
		
		switch(_state)
		{
		case LevelMarkerStates.Collecting:
			_shine1.isVisible = false;
			_shine2.isVisible = false;
			
			break;
		case LevelMarkerStates.Delay:
			// Holds until the visible bar is completely full, so the blast does not start ahead of
			// the fill animation.
			if(_progressFull.wipeLeftAmount >= 1)
			{
				ParticleEmitter emitter = _particleSystem.AddParticleEmitter("Sparkle", _particleContainer);
				emitter.shader = FShader.Additive;
				Effects.InitEmitter_Level_Marker_Star_Blast(emitter, _backgroundPos);
				
				_state = LevelMarkerStates.Shake;
				_stateProgress = 0;
				
				SoundPlayer.instance.PlaySound("Level_Shine");
			}
			
			break;
		case LevelMarkerStates.Shake:
			_stateProgress += FishMain.time * 1;
			
			// sin(p·4π) completes two full swings over the one-unit state, tilting ±5 degrees; the
			// second background and the label stack follow the same angle.
			_background.rotation = Mathf.Sin(_stateProgress * Mathf.PI * 4) * 5f;
			_background2.rotation = _background.rotation;
			
			_spacer.rotation = _background.rotation;
			
			_background2.alpha = Mathf.Abs(Mathf.Sin(_stateProgress * Mathf.PI * 3f));
			
			// The bar fades out over the first third of the shake: 1 - 3p reaches 0 at p = 1/3 and
			// is held there by Max.
			float bubbleAlpha = Mathf.Max(1 - _stateProgress * 3, 0);
			_progressFull.alpha = bubbleAlpha;
			_progressEmpty.alpha = bubbleAlpha;
			
			if(_stateProgress >= 1)
			{
				_background2.alpha = 0;
				
				_state = LevelMarkerStates.MoveToCenter;
				_stateProgress = 0;
			}
			
			break;
		case LevelMarkerStates.MoveToCenter:
			_stateProgress += FishMain.time * 1;
			
			x = NMMath.Lerp_ease(_collectPos.x, _rewardPos.x, _stateProgress, EaseMethods.easeMethodInOutBack);
			y = NMMath.Lerp_ease(_collectPos.y, _rewardPos.y, _stateProgress, EaseMethods.easeMethodInOutBack);
			
			if(_stateProgress >= 1)
			{
				SoundPlayer.instance.PlaySound("Level_Bump");
				
				_state = LevelMarkerStates.Bump;
				_stateProgress = 0;
			}
			
			break;
		case LevelMarkerStates.Bump:
			// Runs at twice the rate, so the bump lasts half as long as the other one-unit states.
			_stateProgress += FishMain.time * 2f;
			
			float bumpProgress = Mathf.Clamp01(_stateProgress);
			
			_background.scale = NMMath.Lerp_ease(1f, 1.2f, NMMath.C_curve(bumpProgress), EaseMethods.easeMethodLinear);
			_spacer.scale = _background.scale;
			
			if(_stateProgress >= 1)
			{
				// The level label is replaced rather than edited. The new FLabel shows the
				// incremented level and is re-added to the vertical spacer.
				_currentLevel++;
				
				_levelLabel.RemoveFromContainer();
				_levelLabel = new FLabel("Font_Game_Over", "" + (_currentLevel + 1));
				_spacer.AddChild(_levelLabel);
				
				// Kept in a field so Continue can kill this looping spray later.
				_sprayEmitter = _particleSystem.AddParticleEmitter("Sparkle2", _particleContainer);
				_sprayEmitter.shader = FShader.Additive;
				Effects.InitEmitter_Level_Marker_Particle_Spray(_sprayEmitter, _backgroundPos);
				
				_state = LevelMarkerStates.ShowReward;
				_stateProgress = 0;
			}
			
			break;
		case LevelMarkerStates.ShowReward:
			// Coins run slower so the counter is readable: 1/0.75 ≈ 1.33 time units, against about
			// 0.57 for boosts.
			_stateProgress += FishMain.time * (_rewardType == LevelRewardTypes.Coins ? 0.75f : 1.75f);
			
			// Multiplying by 3 completes the scale-in over the first third of the state; the
			// clamped lerp holds the end value afterwards.
			_levelUpLabel.scale = NMMath.Lerp_clamp_ease(0, 1, _stateProgress * 3, EaseMethods.easeMethodOutBack);
			_rewardLabel.scale = NMMath.Lerp_clamp_ease(0, 1, _stateProgress * 3, EaseMethods.easeMethodOutBack);
			_rewardSpacer.scale = NMMath.Lerp_clamp_ease(0, 1, _stateProgress * 3, EaseMethods.easeMethodOutBack);
		
			_shine1.isVisible = true;
			_shine2.isVisible = true;
			
			_shine1.alpha = NMMath.Lerp_clamp_ease(0, 0.5f, _stateProgress * 3, EaseMethods.easeMethodOutSine);
			_shine2.alpha = NMMath.Lerp_clamp_ease(0, 0.25f, _stateProgress * 3, EaseMethods.easeMethodOutSine);
			
			if(_rewardType == LevelRewardTypes.Coins)
			{
				// Counts the coin label up from 0. With a reward of 300 at progress 0.5, the label
				// reads "x150".
				int counter = (int)NMMath.Lerp(0, _rewardAmount, Mathf.Clamp01(_stateProgress));
				_rewardAmountLabel.text = "x" + counter.ToString("#,##0");
				
				SoundPlayer.instance.PlaySound("Coin_Collect");
			}
			
			if(_stateProgress >= 1)
			{
				// Clears the bar directly, because Update's easing never lowers the wipe.
				_progressDest = 0;
				_progressFull.wipeLeftAmount = 0;
				
				_state = LevelMarkerStates.Wait;
				_stateProgress = 0;
				
				// These locals shadow the container's x and y. They hold the badge position inside
				// this marker, where the particle container lives.
				float x = _rewardSpacer.x + _rewardBadge.x;
				float y = _rewardSpacer.y + _rewardBadge.y;
				
				ParticleEmitter finalCoinEffect = _particleSystem.AddParticleEmitter("Coin_Sparkle", _particleContainer);
				finalCoinEffect.shader = FShader.Additive;
				Effects.InitEmitter_Level_Up_Reward_Sparkle(finalCoinEffect, new Vector2(x, y), 30);
				
				finalCoinEffect = _particleSystem.AddParticleEmitter("Halo", _particleContainer);
				finalCoinEffect.shader = FShader.Additive;
				Effects.initEmitter_Level_Reward_Halo_Blast(finalCoinEffect, new Vector2(x, y), 2);
				
				SoundPlayer.instance.PlaySound("Level_Reward_Sparkle");
			}
			break;
		case LevelMarkerStates.Wait:
				
			break;
		case LevelMarkerStates.MoveToBottom:
			
			// At rate 0.8, the return takes 1.25 time units.
			_stateProgress += FishMain.time * 0.8f;
			
			x = NMMath.Lerp_ease(_rewardPos.x, _collectPos.x, _stateProgress, EaseMethods.easeMethodInOutBack);
			y = NMMath.Lerp_ease(_rewardPos.y, _collectPos.y, _stateProgress, EaseMethods.easeMethodInOutBack);

			_shine1.alpha = NMMath.Lerp_clamp_ease(0.5f, 0, _stateProgress * 3, EaseMethods.easeMethodOutSine);
			_shine2.alpha = NMMath.Lerp_clamp_ease(0.25f, 0, _stateProgress * 3, EaseMethods.easeMethodOutSine); 
			
			_levelUpLabel.scale = NMMath.Lerp_clamp_ease(1, 0, _stateProgress * 3, EaseMethods.easeMethodOutBack);
			_rewardLabel.scale = NMMath.Lerp_clamp_ease(1, 0, _stateProgress * 3, EaseMethods.easeMethodOutBack);
			_rewardSpacer.scale = NMMath.Lerp_clamp_ease(1, 0, _stateProgress * 3, EaseMethods.easeMethodOutBack);
			
			if(_stateProgress > 0.666f)
			{
				// The bar fades back in over the last third: at p = 0.8, alpha = (0.8 - 0.666) × 3
				// ≈ 0.40, capped at 1.
				bubbleAlpha = Mathf.Min((_stateProgress - 0.666f) * 3, 1);
				_progressFull.alpha = bubbleAlpha;
				_progressEmpty.alpha = bubbleAlpha;
			}
			
			if(_stateProgress >= 1)
			{
				// The star count restarts at 0 and the targets are reloaded for the level reached
				// in Bump, mirroring the constructor's choice between a boost and coins.
				_starsCollected = 0;
				_starsNeeded = Stats.instance.GetNrOfStarsNeededToPassLevel(_currentLevel);
				
				_rewardBoost = Boosts.instance.GetUnlockedBoostForLevel(_currentLevel + 1);
				_rewardType = _rewardBoost != null ? LevelRewardTypes.Boost : LevelRewardTypes.Coins;
				_rewardAmount = _rewardBoost != null ? 0 : Stats.instance.GetLevelReward(_currentLevel);
				
				if(_rewardBoost != null)
				{
					_rewardBoostPower = _rewardBoost.power + 1;
					_rewardBadge.SetElementByName(_rewardBoost.element + "_" + _rewardBoostPower);
					_rewardBadge.scale = 0.75f;
					_rewardAmountLabel.text = (_rewardBoost.power < 0 ? TextManager.GetInstance().GetText("BOOST_UNLOCKED") : "Boost Upgrade:") + " " + TextManager.GetInstance().GetText(_rewardBoost.name);
				}
				else
				{
					// In the coin case the amount label is not rewritten here, because ShowReward
					// overwrites it while counting.
					_rewardBadge.SetElementByName("Game_Over_Clam_Badge");
					_rewardBadge.scale = 1;
				}
				
				// A sub text exists only if the constructor built a boost reward, so only then is
				// the description line refreshed or blanked.
				if(_rewardSubText != null)
				{
					_rewardSubText.text = _rewardBoost != null ? "(" + TextManager.GetInstance().GetText(_rewardBoost.descriptions[_rewardBoostPower]) + ")" : "";
				}
				// Re-lays out the badge row after the sprite and label text may have changed size.
				_rewardSpacer.UpdatePositions();
				
				_progressFull.alpha = 1;
				_progressEmpty.alpha = 1;
				
				_state = LevelMarkerStates.Collecting;
				_stateProgress = 0;
			}
			break;
		}
	}
	
	public LevelMarkerStates state
	{
		get { return _state; }
	}
	
	public float width
	{
		get { return _progressEmpty.width; }
	}
	
	/// <summary>
	/// Height of the badge background, used in the constructor to place the collect position above
	/// the screen bottom.
	/// </summary>
	public float heigth
	{
		get { return _background.height; }
	}
}

/// <summary>
/// A vertical spacer holding the crab body, with blink and scissors sprites overlaid as static
/// children. Each update swings the scissors and shows the blink for short random bursts.
/// </summary>
public class MessageCrab : FSpacer
{
	private FSprite _body;
	private FSprite _blink;
	private FSprite _scissors;
	
	private float _scissorsProgress;
	
	private float _blinkTime;
	private float _nextBlinkIn;
	
	public MessageCrab() : base(FSpacerType.Vertical)
	{
		_body = new FSprite("Crab_Message_Body");
		AddChild(_body);
		UpdatePositions();
		
		_blink = new FSprite("Crab_Message_Blink");
		_blink.isVisible = false;
		AddStaticChild(_blink);
		
		_scissors = new FSprite("Crab_Message_Scissors");
		AddStaticChild(_scissors);
		
		ListenForUpdate(Update);
	}
	
	public void Update()
	{
		_scissorsProgress += FishMain.time * 2;
		_scissors.y = -4;
		// The progress grows by 2 per time unit and is halved inside cos, so the scissors swing ±3
		// degrees with a period of 2π time units.
		_scissors.rotation = Mathf.Cos(_scissorsProgress * 0.5f) * 3f;
		
		_nextBlinkIn -= FishMain.time;
		
		// The countdown starts at 0, so the first update already fires a blink. Each blink then
		// adds 0.1 of visible time and schedules the next one 1 to 4 units later through
		// NMRandom.Range.
		if(_nextBlinkIn < 0)
		{
			_blinkTime += 0.1f;
			
			_nextBlinkIn = NMRandom.Range(1f, 4f);
		}
		
		if(_blinkTime > 0)
		{
			_blinkTime -= FishMain.time;
		}
		
		// The blink overlay stays visible for as long as any blink time remains.
		_blink.isVisible = _blinkTime > 0;
	}
}
