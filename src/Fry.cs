/*
 * Drives the player fish: its movement, its visible state and its power-up effects, advanced once
 * per frame through Update. A state field picks which per-state routine runs each frame: swimming,
 * boosting, flying through the air, floating in a space bubble, eaten, boarding a UFO, riding a
 * UFO, or demo. Collision and input methods called by the game only change fields and the state,
 * and the next Update acts on them. Position lives in field coordinates with y growing upward, the
 * water line at 0 and space above SKY_HEIGHT. Update turns that position into screen x/y by
 * subtracting the camera offsets.
 */
using System;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Child order sets draw order: shields at the back, then turbo silhouettes, then the fish body,
/// then the container holding the bubble, UFO and magnet rings.
/// </summary>
public class Fry : FContainer
{
	private FContainer _shieldContainer;
	private FContainer _silhouetteContainer;
	private FContainer _fishContainer;

	private FSprite _tail;
	private FSprite _bodyNormal;
	private FSprite _bodyFlying;
	private FSprite _teeth;
	private FSprite _cheeks;
	private FSprite _eyesOpen;
	private FSprite _eyesClosed;
	private FSprite _panic;
	private FSprite _item;
	private FSprite _hat;
	private FSprite _shock;

	private FContainer _bubbleContainer;
	private Bubble _bubble;
	private Ufo _ufo;
	private float _bubbleOffsetX;
	private float _bubbleOffsetY;
	private float _bubbleProgress;
	private float _bubbleScale;
	private float _bubbleScaleDest;
	private float _bubbleAlphaDest;
	private float _ufoOffsetX;
	private float _ufoOffsetY;
	private float _ufoProgress;

	private bool _bubbleHopping;
	private float _bubbleHopProgress;

	private float _width;
	private float _height;
	/// <summary>
	/// World position. Swimming happens below fieldY 0, flying above it, and floating or UFO riding
	/// above SKY_HEIGHT.
	/// </summary>
	protected float _fieldX;
	protected float _fieldY;

	private float _speed;
	private float _turboSpeed;
	private float _turboSpeedDest;
	/// <summary>
	/// Rotations are in degrees. _rotationDest is the target, _rotationCurrent eases toward it,
	/// _rotationVisual is the hop tilt and _rotationSpinning is the spin offset; the fish container
	/// shows their sum. A positive angle points the path downward, because movement subtracts
	/// sin(angle) from fieldY.
	/// </summary>
	private float _rotationDest;
	private float _rotationCurrent;
	private float _rotationVisual;
	private float _rotationSpinning;
	/// <summary>
	/// +1 after a turtle bounce and -1 after an asteroid hit; Update also keeps unwinding in this
	/// direction after a spin ends.
	/// </summary>
	private float _spinDir = -1;
	private float _rotationSpeed;
	private bool _isSpinning;
	private bool _touched;
	/// <summary>
	/// Seconds of automatic steering toward _baseY. The lock time is how long a touch cannot cancel
	/// it.
	/// </summary>
	private float _autoPilotTime;
	private float _autoPilotLockTime;
	/// <summary>
	/// The field depth the autopilot steers toward.
	/// </summary>
	private float _baseY;
	private float _waveY;

	private FishStates _state;
	private FishStates _previousState;

	private float _flipSpeed;
	private float _flipProgress;

	/// <summary>
	/// Space floating uses an up-positive convention: the velocity is added to fieldY, unlike _dir.
	/// </summary>
	private float _floatForceY;
	private float _floatVelocityY;
	private float _cloudTouchTime;

	//Jump start
	private float _jumpAngle;
	/// <summary>
	/// Flight velocity. Its y is positive when moving down, since UpdateFlying subtracts it from
	/// fieldY, so gravity is added to it.
	/// </summary>
	private Vector2 _dir;
	//Jump end

	private float _maxDepth;

	private bool _isTurboActive;
	private bool _isNitroActive;

	private float _waterTime;
	private float _ufoTime;
	private float _bottomTime;
	/// <summary>
	/// Timer that paces the turbo/nitro penalty while the fish scrapes the sea floor.
	/// </summary>
	private float _bottomCheckTime;
	private float _airTime;
	private float _spaceTime;
	private float _noSwimTime;
	private float _touchTime;
	private float _noTouchTime;

	/// <summary>
	/// Counts down from the value set on leaving the water; exposed so other code can time the
	/// splash.
	/// </summary>
	private float _splashTime;
	private float _maxSplashTime;

	private float _blinkTime;
	/// <summary>
	/// Seconds until the next idle blink, re-rolled between 1 and 4 after each blink.
	/// </summary>
	private float _nextBlinkIn;
	private float _panicTime;
	private float _shockTime;
	private float _shakeTime;

	/// <summary>
	/// Reset on each sky bubble hop; UpdateFlying uses it to delay the stronger touched gravity
	/// right after a hop.
	/// </summary>
	private float _timeSinceLastJump;

	//Boost
	private float _boostDistance;
	/// <summary>
	/// Set by Boost/BoostTo from their doTrail argument.
	/// </summary>
	public bool doBoostTrail = false;

	public ParticleEmitter boostEmitter;
	//Boost

	//Magnet start
	private float _magneticTime;
	/// <summary>
	/// Each "attached" flag records whether its sprites are in a container, so Update adds or
	/// removes them once, not every frame.
	/// </summary>
	private bool _magnetsAttached;
	private FSprite[] _magnets = new FSprite[4];
	private float _attractProgress;
	//Magnet end

	//Shield start
	private float _shieldTime;
	private float _invinsibleTime;
	//Shield end

	private bool _silhouettesAttached;
	/// <summary>
	/// Turbo trail copies of the fish, filled by SwitchToTheme with the theme's silhouette element.
	/// </summary>
	private FSprite[] _silhouettes = new FSprite[3];
	private float _silhouetteProgress;
	/// <summary>
	/// Counts down from TURBO_SILOUETTE_TIME after turbo or nitro switches on; silhouettes show
	/// while it is above zero.
	/// </summary>
	private float _silouettesTime;

	private bool _shieldsAttached;
	private FSprite[] _shields = new FSprite[5];
	private float _shieldProgress;

	private string _themeName;
	private string _itemName;
	private string _hatName;
	/// <summary>
	/// Hex colour from the theme, used to tint silhouettes when nitro is off.
	/// </summary>
	private uint _trailColor;

	/// <summary>
	/// UFO lane index from 0 to 4, with 2 in the middle. _laneDest is the lane being moved to and
	/// _laneProgress runs from 0 to 1 during the move.
	/// </summary>
	private int _lane;
	private int _laneDest;
	private float _laneProgress;
	public float laneSpacing;
	private double _previousTapTime;
	private double _lastTapTime;

	/// <summary>
	/// Cached so UpdateShaders only reassigns sprite shaders when the shader changes.
	/// </summary>
	private FShader _currentShader;
	private ParticleSystems _particleSystem;

	public Fry(string themeName, string itemName, string hatName)
	{
		// The containers must exist before SwitchToTheme, which fills _fishContainer.
		AddChild(this._shieldContainer = new FContainer());
		AddChild(this._silhouetteContainer = new FContainer());
		AddChild(this._fishContainer = new FContainer());

		SwitchToTheme(themeName, itemName, hatName);

		// Added after the fish sprites, so the bubble, UFO and magnets draw over the fish.
		AddChild(this._bubbleContainer = new FContainer());
		this._bubble = new Bubble();
		this._bubble.waterLineY = -10000;
		this._bubble.speed = 0;
		this._bubble.Update(0, 0, 0);

		this._ufo = new Ufo();
		this._ufo.alien.isVisible = false;
		this._ufo.speed = 0;
		this._ufo.Update(0, 0, 0);

		// The magnet rings are built once and only added to _bubbleContainer while the magnet
		// power-up runs.
		for (int i = 0; i < this._magnets.Length; ++i)
		{
			this._magnets[i] = new FSprite("Attract");
		}
		this._magnetsAttached = false;

		// Additive blending makes overlapping shield sprites brighten each other.
		for (int i = 0; i < this._shields.Length; ++i)
		{
			this._shields[i] = new FSprite("Shield");
			this._shields[i].shader = FShader.Additive;
		}
		this._shieldsAttached = false;

		this._silhouettesAttached = false;

		this._width = Defines.FISH_WIDTH;
		this._height = Defines.FISH_HEIGHT;
		this._speed = Defines.FISH_MIN_SPEED;
		this._turboSpeed = 0;
		this._turboSpeedDest = 0;
		// Starts tilted halfway to the maximum angle, nose up, and the target and current rotation
		// match so there is no snap on the first frame.
		this._fishContainer.rotation = -Defines.FISH_ROTATION_MAX_ANGLE * 0.5f;
		this._rotationDest = this._fishContainer.rotation;
		this._rotationCurrent = this._fishContainer.rotation;
		this._rotationVisual = 0;
		this._rotationSpinning = 0;
		this._state = FishStates.Idle;
		// The first five seconds of swimming steer on their own toward _baseY.
		this._autoPilotTime = 5;
		this._autoPilotLockTime = 0f;
		this._baseY = -200f;

		this._currentShader = FShader.Basic;

		this._particleSystem = new ParticleSystems(8, 8);

		this._maxSplashTime = 0.4f;
	}

	/// <summary>
	/// Places the fish mid-way through the space band, inside a full-size bubble at top speed and
	/// with no autopilot, then taps once to give an upward push and a hop.
	/// </summary>
	public void StartInSpace()
	{
		this._fieldY = Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 0.50f;

		this._state = FishStates.Floating;

		this._bubbleContainer.AddChild(this._bubble);

		this._speed = Defines.FISH_MAX_SPEED;
		this._bubbleScale = 1f;
		this._bubbleScaleDest = 1f;
		this._bubbleAlphaDest = 1f;
		this._autoPilotTime = 0f;
		this._autoPilotLockTime = 0f;

		this.Tap();
	}

	/// <summary>
	/// The sounds, silhouette timer and stat counts happen only on the off-to-on change, so
	/// repeated calls just keep turbo on.
	/// </summary>
	public void TurnTurboOn()
	{
		if (!this._isTurboActive)
		{
			SoundPlayer.instance.PlaySound("Turbo_On");
			SoundPlayer.instance.PlaySound("Voice_Fry_Happy");
			this._silouettesTime = Defines.TURBO_SILOUETTE_TIME;
			++Stats.instance.turbosGame;
			++Stats.instance.turbosTotal;
		}
		// The flag is set even when it was already on, which keeps repeated calls harmless.
		this._isTurboActive = true;
	}

	/// <summary>
	/// Only clears the turbo flag; nitro is left as it is.
	/// </summary>
	private void TurnTurboOff(bool playSound = true)
	{
		this._isTurboActive = false;
		if (playSound)
		{
			SoundPlayer.instance.PlaySound("Turbo_Nitro_Off", 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Nitro always turns turbo on as well, so switching nitro off later falls back to plain turbo.
	/// </summary>
	public void TurnNitroOn()
	{
		if (!this._isNitroActive)
		{
			SoundPlayer.instance.PlaySound("Nitro_On");
			SoundPlayer.instance.PlaySound("Voice_Fry_Happy");
			this._silouettesTime = Defines.TURBO_SILOUETTE_TIME;
			++Stats.instance.nitrosGame;
			++Stats.instance.nitrosTotal;
		}
		this._isTurboActive = true;
		this._isNitroActive = true;
	}

	private void TurnNitroOff(bool playSound = true)
	{
		this._isNitroActive = false;
		if (playSound)
		{
			SoundPlayer.instance.PlaySound("Turbo_Nitro_Off", 1.0f, 1.0f);
		}
	}

	/// <summary>
	/// Drops one speed level per call: nitro to turbo, or turbo to nothing. With neither active it
	/// does nothing.
	/// </summary>
	private void BumpDownTurboNitro()
	{
		if (this._isNitroActive)
		{
			this.TurnNitroOff();
		}
		else if (this._isTurboActive)
		{
			this.TurnTurboOff();
		}
	}

	/// <summary>
	/// Applies the shader to every body sprite plus the optional item and hat, skipping the work
	/// when it matches the cached one.
	/// </summary>
	private void UpdateShaders(FShader shader)
	{
		if (shader != this._currentShader)
		{
			this._currentShader = shader;

			this._tail.shader = shader;
			this._bodyNormal.shader = shader;
			this._bodyFlying.shader = shader;
			this._teeth.shader = shader;
			this._cheeks.shader = shader;
			this._eyesOpen.shader = shader;
			this._eyesClosed.shader = shader;
			this._panic.shader = shader;

			if (this._item != null)
			{
				this._item.shader = shader;
			}
			if (this._hat != null)
			{
				this._hat.shader = shader;
			}
		}
	}

	/// <summary>
	/// Sets which body sprites show for the current state and timers, and moves the hat. Shock wins
	/// over panic, and panic wins over the normal per-state look.
	/// </summary>
	private void UpdateElements()
	{
		if (this._invinsibleTime > 0f)
		{
			// While invincible, the fish flickers between solid colour and normal. sin(t·35) has a
			// period of about 0.18 s and is above 0.25 about 42% of the time, so the solid phase
			// is a little shorter than the normal one. Update restores the basic shader when the
			// timer runs out.
			if (Mathf.Sin(this._invinsibleTime * 35f) > 0.25f)
			{
				this.UpdateShaders(FShader.SolidColored);
			}
			else
			{
				this.UpdateShaders(FShader.Basic);
			}
		}

		if (this._shockTime > 0f)
		{
			this._tail.isVisible = false;
			this._bodyNormal.isVisible = false;
			this._bodyFlying.isVisible = false;
			this._teeth.isVisible = false;
			this._cheeks.isVisible = false;
			this._eyesOpen.isVisible = false;
			this._eyesClosed.isVisible = false;
			this._panic.isVisible = false;
			this._shock.isVisible = true;

			if (this._hat!= null)
			{
				// The hat rises toward 10 and jitters randomly by up to ±10°. Shock raises it
				// faster than panic does.
				this._hat.y = NMMath.Merge(this._hat.y, 10, FishMain.time*250);
				this._hat.rotation = NMRandom.Range(-10f, 10f);
			}
		}
		else
		if (this._panicTime > 0f)
		{
			this._tail.isVisible = false;
			this._bodyNormal.isVisible = false;
			this._bodyFlying.isVisible = false;
			this._teeth.isVisible = false;
			this._cheeks.isVisible = false;
			this._eyesOpen.isVisible = false;
			this._eyesClosed.isVisible = false;
			this._panic.isVisible = true;
			this._shock.isVisible = false;

			if (this._hat != null)
			{
				this._hat.y = NMMath.Merge(this._hat.y, 10, FishMain.time * 100);
				this._hat.rotation = NMRandom.Range(-10f, 10f);
			}
		}
		else
		{
			if (this._hat != null)
			{
				this._hat.y = NMMath.Merge(this._hat.y, 0, FishMain.time * 100);
				this._hat.rotation = 0;
			}

			switch (this._state)
			{
			case FishStates.Swiming:
			case FishStates.Boost:
			case FishStates.Demo:
				this._tail.isVisible = true;
				this._bodyNormal.isVisible = true;
				this._bodyFlying.isVisible = false;
				this._teeth.isVisible = true;
				this._cheeks.isVisible = false;
				this._eyesOpen.isVisible = true;
				this._eyesClosed.isVisible = this._blinkTime > 0;
				this._panic.isVisible = false;
				this._shock.isVisible = false;
				break;
			// While flying, touching shows the normal body and not touching shows the flying body
			// with cheeks.
			case FishStates.Flying:
				this._tail.isVisible = true;
				this._bodyNormal.isVisible = this._touched;
				this._bodyFlying.isVisible = !this._touched;
				this._teeth.isVisible = false;
				this._cheeks.isVisible = true;
				this._eyesOpen.isVisible = true;
				this._eyesClosed.isVisible = this._blinkTime > 0;
				this._panic.isVisible = false;
				this._shock.isVisible = false;
				break;
			case FishStates.Floating:
				this._tail.isVisible = true;
				this._bodyNormal.isVisible = false;
				this._bodyFlying.isVisible = true;
				this._teeth.isVisible = true;
				this._cheeks.isVisible = false;
				this._eyesOpen.isVisible = true;
				this._eyesClosed.isVisible = this._blinkTime > 0;
				this._panic.isVisible = false;
				this._shock.isVisible = false;
				break;
			// Eaten hides every sprite, leaving the eating object to draw the fish.
			case FishStates.Eaten:
				this._tail.isVisible = false;
				this._bodyNormal.isVisible = false;
				this._bodyFlying.isVisible = false;
				this._teeth.isVisible = false;
				this._cheeks.isVisible = false;
				this._eyesOpen.isVisible = false;
				this._eyesClosed.isVisible = false;
				this._panic.isVisible = false;
				this._shock.isVisible = false;
				break;
			case FishStates.Boarding_Ufo:
				this._tail.isVisible = true;
				this._bodyNormal.isVisible = true;
				this._bodyFlying.isVisible = false;
				this._teeth.isVisible = true;
				this._cheeks.isVisible = false;
				this._eyesOpen.isVisible = true;
				this._eyesClosed.isVisible = false;
				this._panic.isVisible = false;
				this._shock.isVisible = false;
				break;
			case FishStates.In_Ufo:
				this._tail.isVisible = true;
				this._bodyNormal.isVisible = true;
				this._bodyFlying.isVisible = false;
				this._teeth.isVisible = true;
				this._cheeks.isVisible = false;
				this._eyesOpen.isVisible = true;
				this._eyesClosed.isVisible = false;
				this._panic.isVisible = false;
				this._shock.isVisible = false;
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the fish's sprites from a theme and an optional item and hat. Everything in
	/// _fishContainer is dropped first, so old item and hat sprites go with it.
	/// </summary>
	public void SwitchToTheme(string themeName, string itemName, string hatName)
	{
		this._fishContainer.RemoveAllChildren();
		this._item = null;
		this._hat = null;

		FishTheme theme = FishThemes.instance.GetTheme(themeName);

		// The order of these AddChild calls sets layering: the tail is at the back, and the shock
		// face, item and hat sit on top.
		this._fishContainer.AddChild(this._tail = new FSprite(theme.tail));
		this._fishContainer.AddChild(this._bodyNormal = new FSprite(theme.bodyNormal));
		this._fishContainer.AddChild(this._bodyFlying = new FSprite(theme.bodyFlying));
		this._fishContainer.AddChild(this._teeth = new FSprite(theme.teeth));
		this._fishContainer.AddChild(this._eyesOpen = new FSprite(theme.eyesOpen));
		this._fishContainer.AddChild(this._eyesClosed = new FSprite(theme.eyesClosed));
		this._fishContainer.AddChild(this._cheeks = new FSprite(theme.cheeks));
		this._fishContainer.AddChild(this._panic = new FSprite(theme.panic));
		this._fishContainer.AddChild(this._shock = new FSprite("Fish_Shock"));

		// "Empty" means no item (or hat); the field stays null and later code checks for null
		// before touching it.
		if (!itemName.Equals("Empty"))
		{
			FishItem item = FishItems.instance.GetItem(itemName);
			this._fishContainer.AddChild(this._item = new FSprite(item.element));
		}
		if (!hatName.Equals("Empty"))
		{
			FishHat hat = FishHats.instance.GetHat(hatName);
			this._fishContainer.AddChild(this._hat = new FSprite(hat.element));
		}

		// Silhouettes are created on the first call and only get a new element afterwards, so ones
		// already in _silhouetteContainer stay attached.
		for (int i = 0; i < this._silhouettes.Length; ++i)
		{
			if (this._silhouettes[i] == null)
			{
				this._silhouettes[i] = new FSprite(theme.silhouetteElement);
			}
			else
			{
				this._silhouettes[i].element = Futile.atlasManager.GetElementWithName(theme.silhouetteElement);
			}
		}

		// Applies visibility straight away, so the new sprites do not all show until the next
		// Update.
		this.UpdateElements();

		this._themeName = themeName;
		this._itemName = itemName;
		this._hatName = hatName;
		this._trailColor = theme.trailColor;
	}

	public void Demo()
	{
		this._state = FishStates.Demo;
	}

	/// <summary>
	/// The lock time is how long a touch is ignored before it can cancel the autopilot that is
	/// running.
	/// </summary>
	public void StartSwimming(float autoPilotLockTime)
	{
		this._autoPilotLockTime = autoPilotLockTime;
		this._state = FishStates.Swiming;
	}

	public void Eat()
	{
		this._state = FishStates.Eaten;
	}

	/// <summary>
	/// Does nothing unless the fish is Eaten. It drops the fish at the given spot and heading at
	/// full speed, with 1 s of autopilot that a touch can cancel after 0.3 s. It also adds 1.5 s of
	/// invincibility and, depending on the Defines flags, turns on nitro or turbo.
	/// </summary>
	public void SpitOut(float x, float y, float rotation)
	{
		if (this._state == FishStates.Eaten)
		{
			this._fieldX = x;
			this._fieldY = y;
			this._rotationCurrent = rotation;
			this._rotationDest = rotation;
			this._rotationSpeed = 0;
			this._rotationVisual = 0;
			this._rotationSpinning = 0;
			this._autoPilotTime = 1.0f;
			this._autoPilotLockTime = 0.3f;

			SoundPlayer.instance.PlaySoundDelayed("Voice_Fry_Happy", 0.25f);

			this.alpha = 1.0f;
			this._speed = Defines.FISH_MAX_SPEED;
			this._state = FishStates.Swiming;
			this._invinsibleTime += 1.5f;
			if (Defines.ESCAPE_WITH_NITRO)
			{
				this.TurnNitroOn();
			}
			else if (Defines.ESCAPE_WITH_TURBO)
			{
				this.TurnTurboOn();
			}
		}
	}

	/// <summary>
	/// In space a tap adds upward force and starts a bubble hop. While flying and not spinning it
	/// only plays a flap sound.
	/// </summary>
	public void Tap()
	{
		if (this._state == FishStates.Floating)
		{
			this._floatForceY += Defines.FISH_SPACE_TAP_FORCE;
			// The force is capped at one tap's worth, so quick repeated taps refresh the push
			// instead of stacking it.
			if (this._floatForceY > Defines.FISH_SPACE_TAP_FORCE)
			{
				this._floatForceY = Defines.FISH_SPACE_TAP_FORCE;
			}
			this._bubbleHopping = true;
			// The hop height is sin(progress·π), which is symmetric. Mirroring a late hop restarts
			// it at the same height with no jump: 0.7 becomes 0.3, and both give about 0.81.
			if (this._bubbleHopProgress > 0.5f)
			{
				this._bubbleHopProgress = 1 - this._bubbleHopProgress;
			}
			SoundPlayer.instance.PlaySound("Jump_Space");
		}
		else if (this._state == FishStates.Flying && !this._isSpinning)
		{
			SoundPlayer.instance.PlaySound("Flap");
		}
	}

	/// <summary>
	/// Only works inside the UFO and while no lane change is under way (_lane equals _laneDest). It
	/// moves one lane up, and lane 4 wraps to lane 0.
	/// </summary>
	public void SwipeUp()
	{
		if (this._state == FishStates.In_Ufo && this._lane == this._laneDest)
		{
			this._lastTapTime = 0;
			this._previousTapTime = 0;

			// Restarting progress at 0 makes UpdateInUfo blend from the current lane to the new
			// one.
			this._laneProgress = 0;
			this._laneDest = this._lane + 1;
			if (this._laneDest > 4)
			{
				this._laneDest = 0;
			}
			Debug.Log("UP!");
			SoundPlayer.instance.PlaySound("Woosh_Air", 1.1f);
		}
	}

	public void SwipeDown()
	{
		if (this._state == FishStates.In_Ufo && this._lane == this._laneDest)
		{
			this._lastTapTime = 0;
			this._previousTapTime = 0;

			this._laneProgress = 0;
			// Moves one lane down, and lane 0 wraps to lane 4; UpdateInUfo animates the wrap off
			// one screen edge and in from the other.
			this._laneDest = this._lane - 1;
			if (this._laneDest < 0)
			{
				this._laneDest = 4;
			}
			Debug.Log("DOWN!");
			SoundPlayer.instance.PlaySound("Woosh_Air");
		}
	}

	/// <summary>
	/// Sets the boost end point relative to the current position: distance is in metres and
	/// converted with Defines.METER.
	/// </summary>
	public void Boost(float distance, bool doTrail = true)
	{
		this.doBoostTrail = doTrail;
		this._boostDistance = this._fieldX + distance * Defines.METER;
		this._state = FishStates.Boost;
	}

	/// <summary>
	/// Unlike Boost, the distance is an absolute field position in metres, not relative to where
	/// the fish is now.
	/// </summary>
	public void BoostTo(float distance, bool doTrail = true)
	{
		this.doBoostTrail = doTrail;
		this._boostDistance = distance * Defines.METER;
		this._state = FishStates.Boost;
		Debug.Log("_boostDistance: " + this._boostDistance);
	}

	/// <summary>
	/// Returns true when the turtle was hit in a way that bounces the fish, and false when neither
	/// case matches, for example when moving level.
	/// </summary>
	public bool CollideWithTurtle(Turtle turtle)
	{
		// From above while airborne and heading downward: the fish is launched upward at 80% of
		// the maximum angle with a forward spin, and the turtle-jump streak grows.
		if (this._fieldY > turtle.fieldY && this._airTime > 0 && this._rotationCurrent > 0)
		{
			// The new heading is negative (upward), and its launch vector uses _turboSpeedDest
			// rather than the eased _turboSpeed.
			this._rotationDest = -Defines.FISH_ROTATION_MAX_ANGLE * 0.8f;
			this._jumpAngle = NMMath.DegreesToRadians(this._rotationDest);
			this._dir.x = Mathf.Cos(this._jumpAngle) * (this._speed + this._turboSpeedDest);
			this._dir.y = Mathf.Sin(this._jumpAngle) * (this._speed + this._turboSpeedDest);
			Stats.instance.bubbleHopsStreak = 0;
			++Stats.instance.turtleJumpsGame;
			++Stats.instance.turtleJumpsStreak;
			++Stats.instance.turtleHitTotal;
			if (Stats.instance.turtleJumpsStreak > Stats.instance.turtleJumpsStreakGameRecord)
			{
				Stats.instance.turtleJumpsStreakGameRecord = Stats.instance.turtleJumpsStreak;
			}
			SoundPlayer.instance.PlayTurtleHit(Stats.instance.turtleJumpsStreak);
			SoundPlayer.instance.PlaySound("Voice_Fry_Turtle_Above");

			this._isSpinning = true;
			this._spinDir = 1;
			this._blinkTime += 0.3f;
			return true;
		}
		else if (this._fieldY < turtle.fieldY && this._rotationCurrent < 0)
		{
			// From below while rising: the heading is mirrored and damped, for example -30°
			// becomes 21°. Rotation speed is pushed to the maximum so the fish keeps turning away.
			this._rotationCurrent = this._rotationCurrent * -0.7f;
            this._rotationSpeed = Defines.FISH_ROTATION_SPEED;
			this._rotationDest = this._rotationCurrent;
			this._blinkTime += 0.3f;
			++Stats.instance.turtleBellyTouchGame;
			++Stats.instance.turtleHitTotal;
			SoundPlayer.instance.PlayTurtleHit(0);
			SoundPlayer.instance.PlaySound("Voice_Fry_Hit");
			return true;
		}
		return false;
	}

	public void CollideWithPowerUp(PowerUpTypes type)
	{
		switch (type)
		{
		case PowerUpTypes.Boost:
			this.Boost(Defines.FISH_BOOST_DISTANCE);
			break;
		case PowerUpTypes.Magnet:
			this._magneticTime = Defines.MAGNET_TIME;
			break;
		case PowerUpTypes.Shield:
			this._shieldTime = Defines.SHIELD_TIME;
			break;
		}
	}

	/// <summary>
	/// The hit sound plays even when the fish is protected. Only boosting or a shield protect here;
	/// the invincibility timer is not checked.
	/// </summary>
	public void CollideWithSwordFish()
	{
		SoundPlayer.instance.PlaySound("Swordfish_Hit");
		if (this.boosting
		 	|| this._shieldTime > 0f)
		{
			return;
		}

		SoundPlayer.instance.PlaySound("Voice_Fry_Hit");

		this._blinkTime += 0.4f;
		this._invinsibleTime += 0.75f;

		if (!this._isTurboActive)
		{
			// The hit penalty removes 20% of max speed with a floor of 20%: with a max of 100,
			// speed 30 drops to 10 and is raised to 20. Turbo skips this, but BumpDownTurboNitro
			// below still costs one level.
			this._speed -= Defines.FISH_MAX_SPEED * 0.2f;
			this._speed = Mathf.Max(this._speed, Defines.FISH_MAX_SPEED * 0.2f);
			this._flipSpeed = 0;
			this._shakeTime = 0.5f;
		}

		this.BumpDownTurboNitro();
	}

	public void CollideWithJellyfish()
	{
		if (this.boosting
		    || this._shieldTime > 0f)
		{
			return;
		}

		SoundPlayer.instance.PlaySound("Voice_Fry_Electric");

		this._blinkTime += 0.4f;
		this._invinsibleTime += 0.75f;
		// Adds to the shock timer, so UpdateElements shows the shock face for about 0.35 s.
		this._shockTime += 0.35f;

		if (!this._isTurboActive)
		{
			this._speed -= Defines.FISH_MAX_SPEED * 0.2f;
			this._speed = Mathf.Max(this._speed, Defines.FISH_MAX_SPEED * 0.2f);
			this._flipSpeed = 0;
			this._shakeTime = 0.5f;
		}

		this.BumpDownTurboNitro();
	}

	public void CollideWithWaterBubble()
	{
		SoundPlayer.instance.PlaySound("Pop");
		if (this.boosting
		    || this._shieldTime > 0f
		    || this._invinsibleTime > 0f)
		{
			// Pops while protected only add to the shield stat when a shield is what protected the
			// fish.
			if (this._shieldTime > 0f)
			{
				++Stats.instance.waterBubblesPoppedWithShieldTotal;
			}
			return;
		}

		SoundPlayer.instance.PlaySound("Voice_Fry_Hit");

		this._blinkTime += 0.4f;
		this._invinsibleTime += 0.75f;

		if (!this._isTurboActive)
		{
			this._speed -= Defines.FISH_MAX_SPEED * 0.2f;
			this._speed = Mathf.Max(this._speed, Defines.FISH_MAX_SPEED * 0.2f);
			this._flipSpeed = 0;
			this._shakeTime = 0.5f;
		}

		this.BumpDownTurboNitro();
	}

	public void CollideWithFish()
	{
		if (this.boosting
		    || this._shieldTime > 0f
		    || this._invinsibleTime > 0f)
		{
			return;
		}

		// Random pitch between 1.0 and 1.2 varies repeated hits.
		SoundPlayer.instance.PlaySound("Asteroid", NMRandom.Range(1.0f, 1.2f));
		SoundPlayer.instance.PlaySound("Voice_Fry_Hit");

		this._blinkTime += 0.4f;
		this._invinsibleTime += 0.75f;

		if (!this._isTurboActive)
		{
			this._speed -= Defines.FISH_MAX_SPEED * 0.2f;
			this._speed = Mathf.Max(this._speed, Defines.FISH_MAX_SPEED * 0.2f);
			this._flipSpeed = 0;
			this._shakeTime = 0.5f;
		}

		this.BumpDownTurboNitro();
	}

	/// <summary>
	/// Starts boarding. The UFO is attached to the fish and placed at its offset from it, then
	/// UpdateBoardingUfo slides it in.
	/// </summary>
	public void CollideWithUfo(Ufo ufo)
	{
		this._ufoOffsetX = ufo.fieldX - this._fieldX;
		this._ufoOffsetY = ufo.fieldY - this._fieldY;

		this._ufoProgress = 0f;
		this._ufo.alien.scaleY = 1f;
		this._ufo.alien.alpha = 1f;
		this._bubbleContainer.AddChild(this._ufo);

		this._state = FishStates.Boarding_Ufo;
		this._isSpinning = false;

		// A non-null stage means the bubble is currently shown, so a floating fish loses its
		// bubble with a pop.
		if (this._bubble.stage != null)
		{
			this._bubble.RemoveFromContainer();
			SoundPlayer.instance.PlaySound("Pop_Space");
		}

		SoundPlayer.instance.PlaySound("Boarding_Ufo");
	}

	/// <summary>
	/// Returns true only when a flying fish enters the bubble and starts floating; other cases pop
	/// the bubble or hop and return false.
	/// </summary>
	public bool CollideWithAirBubble(Bubble bubble)
	{
		// Above SKY_HEIGHT plus a bubble height counts as space; anything lower is a sky hop.
		if (this._fieldY > Defines.SKY_HEIGHT + this._bubble.height)
		{
			if (this._state == FishStates.Floating || this._state == FishStates.Boost)
			{
				SoundPlayer.instance.PlaySound("Pop_Space");
				SoundPlayer.instance.PlaySound("Bubble_Grow");
				++Stats.instance.bubbleSpacePopsGame;
				++Stats.instance.bubbleSpacePopsStreak;
				++Stats.instance.bubbleSpacePopsTotal;
				// Each pop in space grows the target bubble size. Starting from 1, the third pop
				// reaches 1 + 3 × FISH_BUBBLE_GROW and triggers nitro.
				this._bubbleScaleDest += Defines.FISH_BUBBLE_GROW;
				if (!this._isNitroActive && this._bubbleScaleDest >= 1f + 3*Defines.FISH_BUBBLE_GROW)
				{
					this.TurnNitroOn();
				}
				return false;
			}

			// Moves the bubble from its position to the fish's, starts it at full scale and alpha,
			// and enters the Floating state.
			if (this._state == FishStates.Flying)
			{
				SoundPlayer.instance.PlaySound("Bubble_Enter");
				
				this._rotationSpeed = 0;
				this._cloudTouchTime = 0;
				this._bubbleOffsetX = bubble.fieldX - this._fieldX;
				this._bubbleOffsetY = bubble.fieldY - this._fieldY;
				this._bubbleProgress = 0;
				this._bubble.scale = 1f;
				this._bubbleScale = 1f;
				this._bubbleScaleDest = 1f;
				this._bubbleAlphaDest = 1f;
				this._bubbleContainer.AddChild(this._bubble);
				Stats.instance.bubbleSpacePopsStreak = 0;
				Stats.instance.touchesFlyStreak = 0;

				// Turns the downward-positive flight y into the up-positive float velocity, so the
				// fish keeps its vertical motion when it enters.
				this._floatVelocityY = -this._dir.y;
				this._floatForceY = 0;

				this._rotationDest = 0f;
				this._state = FishStates.Floating;
				this._isSpinning = false;
				return true;
			}

			SoundPlayer.instance.PlaySound("Pop_Space");
			++Stats.instance.bubbleSpacePopsGame;
			++Stats.instance.bubbleSpacePopsTotal;
			return false;
		}

		// A sky hop speeds up by 5%, capped at max speed, and aims fully upward.
		this._speed *= 1.05f;
		if (this._speed > Defines.FISH_MAX_SPEED)
		{
			this._speed = Defines.FISH_MAX_SPEED;
		}

		this._rotationDest = -Defines.FISH_ROTATION_MAX_ANGLE;
		this._timeSinceLastJump = 0;

		// The streak is checked before it is incremented below, so the third hop in a row is the
		// one that turns turbo on.
		if (Stats.instance.bubbleHopsStreak >= 2)
		{
			this.TurnTurboOn();
		}

		this._jumpAngle = NMMath.DegreesToRadians(this._rotationDest);
		this._dir.x = Mathf.Cos(this._jumpAngle) * (this._speed + this._turboSpeedDest);
		this._dir.y = Mathf.Sin(this._jumpAngle) * (this._speed + this._turboSpeedDest);

		++Stats.instance.bubbleHopsStreak;
		Stats.instance.turtleJumpsStreak = 0;
		if (Stats.instance.bubbleHopsStreak > Stats.instance.bubbleHopsStreakGameRecord)
		{
			Stats.instance.bubbleHopsStreakGameRecord = Stats.instance.bubbleHopsStreak;
		}
		++Stats.instance.bubbleHopsGame;
		++Stats.instance.bubbleHopsTotal;
		SoundPlayer.instance.PlaySound("Pop_Air");
		SoundPlayer.instance.PlayJump(Stats.instance.bubbleHopsStreak);

		this._isSpinning = false;

		return false;
	}

	/// <summary>
	/// Floating: the bubble pops into flight with a backward spin. Inside the UFO: the fish is
	/// thrown back into space. Otherwise: a normal hit.
	/// </summary>
	public void CollideWithAsteroid(Asteroid a)
	{
		if (this._state == FishStates.Floating)
		{
			this.scale = 1f;
			this._isSpinning = true;
			this._blinkTime += 0.4f;
			this._spinDir = -1;
			this.PopBubble();
			SoundPlayer.instance.PlaySound("Pop_Space");
			SoundPlayer.instance.PlaySound("Voice_Fry_Hit");
		}
		else if (this._state == FishStates.In_Ufo)
		{
			// Repeats the StartInSpace setup and detaches the UFO.
			this._fieldY = Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * 0.50f;

			this._state = FishStates.Floating;

			this._bubbleContainer.AddChild(this._bubble);

			this._speed = Defines.FISH_MAX_SPEED;
			this._bubbleScale = 1f;
			this._bubbleScaleDest = 1f;
			this._bubbleAlphaDest = 1f;
			this._autoPilotTime = 0f;
			this._autoPilotLockTime = 0f;

			this._ufo.RemoveFromContainer();

			SoundPlayer.instance.PlaySound("Voice_Fry_Hit");

			this.Tap();
		}
		else
		{
			Stats.instance.bubbleHopsStreak = 0;
			// Reflects and damps vertical speed only when moving toward the asteroid: moving down
			// (dir.y > 0) while above it, or moving up while below it.
			if (this._dir.y > 0 && this._fieldY > a.fieldY)
			{
				this._dir.y *= -0.7f;
			}
			else if (this._dir.y < 0 && this._fieldY < a.fieldY)
			{
				this._dir.y *= -0.7f;
			}

			this._blinkTime += 0.4f;
			this._invinsibleTime += 0.75f;

			if (!this._isTurboActive)
			{
				this._speed -= Defines.FISH_MAX_SPEED * 0.2f;
				this._speed = Mathf.Max(this._speed, Defines.FISH_MAX_SPEED * 0.2f);
				this._flipSpeed = 0;
				this._shakeTime = 0.5f;
			}

			if (this._isNitroActive)
			{
				this.TurnNitroOff();
			}
			else if (this._isTurboActive)
			{
				this.TurnTurboOff();
			}

			SoundPlayer.instance.PlaySound("Asteroid");
			SoundPlayer.instance.PlaySound("Voice_Fry_Hit");
		}
	}

	/// <summary>
	/// Leaves the bubble for free flight, keeping the current heading and total speed as the flight
	/// vector.
	/// </summary>
	private void PopBubble()
	{
		float tempSpeed = this._speed + this._turboSpeed;
		float tempAngle = NMMath.DegreesToRadians(this._rotationCurrent);
		this._dir.x = Mathf.Cos(tempAngle) * tempSpeed;
		this._dir.y = Mathf.Sin(tempAngle) * tempSpeed;

		this._bubble.RemoveFromContainer();

		this._rotationSpeed = 0f;

		this._state = FishStates.Flying;

		++Stats.instance.bubbleSpacePopsGame;
		++Stats.instance.bubbleSpacePopsTotal;
		++Stats.instance.bubbleSpacePopsStreak;
		Stats.instance.touchesFloatStreak = 0;
		Stats.instance.asteroidsAvoidedStreak = 0;
	}

	/// <summary>
	/// The emitter is placed halfway between the fish and the hit point, relative to the fish that
	/// owns the particle system.
	/// </summary>
	public void Hit(float x, float y)
	{
		float tempX = (x - this._fieldX) * 0.5f;
		float tempY = (y - this._fieldY) * 0.5f;

		ParticleEmitter pe = this._particleSystem.AddParticleEmitter("Hit", this);
		Effects.InitEmitter_Fish_Hit(pe, new Vector2(tempX, tempY), 0);
	}

	// Private funcs begin
	private void UpdateBubble()
	{
		// Progress of 3.5 per second reaches 1 in about 0.29 s. Over that time EaseOutBack brings
		// the bubble from its offset to the fish, slightly overshooting.
		this._bubbleProgress += 3.5f * FishMain.time;
		this._bubbleProgress = System.Math.Min(this._bubbleProgress, 1f);
		float t = NMMath.EaseOutBack(this._bubbleProgress);

		this._bubble.fieldX = NMMath.Lerp(this._bubbleOffsetX, 0f, t);
		this._bubble.fieldY = NMMath.Lerp(this._bubbleOffsetY, 0f, t);
		this._bubbleScale = NMMath.Merge(this._bubbleScale, this._bubbleScaleDest, 2f * FishMain.time);
		
		this._bubble.alpha = NMMath.Merge(this._bubble.alpha, this._bubbleAlphaDest, 10f * FishMain.time);
		
		// The bubble's x and y scale oscillate by ±10% in opposite directions at real time, so it
		// wobbles even when game time is scaled.
		float breathe = Mathf.Sin(Time.realtimeSinceStartup * 4f) * 0.1f;
		this._bubble.Update(FishMain.time, 0, 0);
		this._bubble.scaleX = this._bubbleScale * (1f + breathe);
		this._bubble.scaleY = this._bubbleScale * (1f - breathe);
	}

	/// <summary>
	/// Steers _rotationDest toward _baseY. When the fish is above that depth it turns positive
	/// (downward), and when below it turns negative. The rotation speed is zeroed whenever the
	/// needed direction flips, so each turn starts from rest.
	/// </summary>
	private void UpdateAutoPilot()
	{
		// Distance from the target depth, measured in fish heights.
		float fieldYFrac = Mathf.Abs(this._fieldY - this._baseY) / this.height;
		float acceleration = Defines.FISH_ROTATION_ACC_SPEED * 0.1f;
		float angleFrac = 0.25f;
		if (this._state == FishStates.Boost)
		{
			// While boosting, the turning acceleration grows with distance: half a fish height
			// away gives 0.8 × FISH_ROTATION_ACC_SPEED. Mathf.Lerp clamps, so one height or more
			// gives 1.5×. The angle limit also shrinks to 7.5% of the maximum, against 25%
			// normally.
			acceleration = Mathf.Lerp(Defines.FISH_ROTATION_ACC_SPEED * 0.1f, Defines.FISH_ROTATION_ACC_SPEED * 1.5f, fieldYFrac);
			angleFrac = 0.075f;
		}

		if (this.fieldY > this._baseY)
		{
			if (this._rotationSpeed < 0f)
			{
				this._rotationSpeed = 0f;
			}
			this._rotationSpeed += acceleration * FishMain.time;
			if (this._rotationSpeed > Defines.FISH_ROTATION_SPEED)
			{
				this._rotationSpeed = Defines.FISH_ROTATION_SPEED;
			}
			this._rotationDest += this._rotationSpeed * FishMain.time;
			if (this._rotationDest > Defines.FISH_ROTATION_MAX_ANGLE * angleFrac)
			{
				this._rotationDest = Defines.FISH_ROTATION_MAX_ANGLE * angleFrac;
			}
		}
		else
		{
			if (this._rotationSpeed > 0f)
			{
				this._rotationSpeed = 0f;
			}
			this._rotationSpeed -= acceleration * FishMain.time;
			if (this._rotationSpeed < -Defines.FISH_ROTATION_SPEED)
			{
				this._rotationSpeed = -Defines.FISH_ROTATION_SPEED;
			}
			this._rotationDest += this._rotationSpeed * FishMain.time;
			if (this._rotationDest < -Defines.FISH_ROTATION_MAX_ANGLE * angleFrac)
			{
				this._rotationDest = -Defines.FISH_ROTATION_MAX_ANGLE * angleFrac;
			}
		}
	}

	/// <summary>
	/// Accelerates up to max speed, moves along the current heading, handles the sea floor and
	/// surfacing, then steers by autopilot or touch and animates the tail.
	/// </summary>
	private void UpdateSwiming()
	{
		this._speed += Defines.FISH_ACCELERATION * FishMain.time;
		if (this._speed > Defines.FISH_MAX_SPEED)
		{
			this._speed = Defines.FISH_MAX_SPEED;
		}
		float tempSpeed = this._speed + this._turboSpeed;
		float angle = NMMath.DegreesToRadians(this._rotationCurrent);
		this._fieldX += Mathf.Cos(angle) * tempSpeed * FishMain.time;
		this._fieldY -= Mathf.Sin(angle) * tempSpeed * FishMain.time;
		// The floor sits at _maxDepth plus 20% of the fish height. Scraping it slows the fish,
		// keeps its eyes shut and blocks it from going lower.
		if (this._fieldY < this._maxDepth + this.height * 0.2f)
		{
			this._bottomTime += FishMain.time;
			this._bottomCheckTime += FishMain.time;
			this._fieldY = this._maxDepth + this.height * 0.2f;
			this._speed -= Defines.FISH_ACCELERATION * FishMain.time;
			this._speed *= 0.99f;
			this._blinkTime = 0.3f;
			// Costs one turbo/nitro level per 0.25 s of floor contact. The timer is primed to 0.25
			// whenever the fish is off the floor, so the first frame of contact costs a level at
			// once.
			if (this._bottomCheckTime >= 0.25f)
			{
				this.BumpDownTurboNitro();
				this._bottomCheckTime = 0;
			}
			if (this._speed < Defines.FISH_MIN_SPEED)
			{
				this._speed = Defines.FISH_MIN_SPEED;
			}
		}
		else
		{
			this._bottomTime = 0;
			this._bottomCheckTime = 0.25f;
		}

		// Crossing the water line starts a jump. The splash lasts between half and all of
		// _maxSplashTime, depending on speed: half speed gives 0.4 × 0.75 = 0.3 s.
		if (this._fieldY > 0f)
		{
			float speedFrac = this._speed / Defines.FISH_MAX_SPEED;
			this._splashTime = this._maxSplashTime * Mathf.Lerp(0.5f, 1f, Mathf.Clamp01(speedFrac));

			// The launch vector uses the target heading rather than the current one, and the total
			// speed including turbo.
			this._jumpAngle = NMMath.DegreesToRadians(this._rotationDest);
			this._dir.x = Mathf.Cos(this._jumpAngle) * tempSpeed;
			this._dir.y = Mathf.Sin(this._jumpAngle) * tempSpeed;

			++Stats.instance.jumpsGame;
			++Stats.instance.jumpsTotal;
			this._state = FishStates.Flying;
		}

		if (this._autoPilotTime > 0f)
		{
			this._autoPilotTime -= FishMain.time;
			this._autoPilotLockTime -= FishMain.time;
			this.UpdateAutoPilot();

			// A touch cancels the autopilot only once the lock time has run out.
			if (this._touched && this._autoPilotLockTime <= 0f)
			{
				this._autoPilotTime = 0f;
			}
		}
		else if (this._touched)
		{
			// Holding a touch turns the heading positive, which points the path downward, up to
			// the maximum angle. Releasing turns it back up.
			this._rotationSpeed += Defines.FISH_ROTATION_ACC_SPEED * FishMain.time;
			if (this._rotationSpeed > Defines.FISH_ROTATION_SPEED)
			{
				this._rotationSpeed = Defines.FISH_ROTATION_SPEED;
			}
			this._rotationDest += this._rotationSpeed * FishMain.time;
			if (this._rotationDest > Defines.FISH_ROTATION_MAX_ANGLE)
			{
				this._rotationDest = Defines.FISH_ROTATION_MAX_ANGLE;
			}
		}
		else
		{
			this._rotationSpeed -= Defines.FISH_ROTATION_ACC_SPEED * FishMain.time;
			if (this._rotationSpeed < -Defines.FISH_ROTATION_SPEED)
			{
				this._rotationSpeed = -Defines.FISH_ROTATION_SPEED;
			}
			this._rotationDest += this._rotationSpeed * FishMain.time;
			if (this._rotationDest < -Defines.FISH_ROTATION_MAX_ANGLE)
			{
				this._rotationDest = -Defines.FISH_ROTATION_MAX_ANGLE;
			}
		}

		// Tail flap frequency follows total speed. The tail angle swings between -20° and 0°.
		this._flipSpeed = NMMath.Merge(this._flipSpeed, tempSpeed, 1000 * FishMain.time);
		this._flipProgress += this._flipSpeed * FishMain.time * 0.05f;
		this._tail.rotation = Mathf.Sin(this._flipProgress) * 10 - 10;
		
		// Spinning is cleared every frame in water, so any spin ends on re-entry.
		this._isSpinning = false;
	}

	/// <summary>
	/// Like swimming but with 5× acceleration and autopilot only, and it stops near _boostDistance.
	/// </summary>
	private void UpdateBoost()
	{
		this._speed += Defines.FISH_ACCELERATION * 5 * FishMain.time;
		if (this._speed > Defines.FISH_MAX_SPEED)
		{
			this._speed = Defines.FISH_MAX_SPEED;
		}
		float tempSpeed = this._speed + this._turboSpeed;
		float angle = NMMath.DegreesToRadians(this._rotationCurrent);
		this._fieldX += Mathf.Cos(angle) * tempSpeed * FishMain.time;
		this._fieldY -= Mathf.Sin(angle) * tempSpeed * FishMain.time;

		//Entering space while boosting
		if (this._fieldY > Defines.SPACE_HEIGHT)
		{
			// In space the fish is pinned mid-band with a gentle sine wobble of ±10 along x, flown
			// level with its bubble animated.
			this._fieldY = Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT * .5f + Mathf.Sin(this._fieldX * 0.003f) * 10;
			this._rotationCurrent = 0;
			this.UpdateBubble();
		}
		else
		{
			this.UpdateAutoPilot();

			this._flipSpeed = NMMath.Merge(this._flipSpeed, tempSpeed, 1000 * FishMain.time);
			this._flipProgress += this._flipSpeed * FishMain.time * 0.05f;
			this._tail.rotation = Mathf.Sin(this._flipProgress) * 10 - 10;
		}

		// The boost ends 35 metres before the target, but only once the nose is nearly level
		// (angleFrac under 0.025). In water a short autopilot eases the fish back to manual
		// control.
		if (this._fieldX >= this._boostDistance - 35f * Defines.METER
		 	&& this.angleFrac < 0.025f)
		{
			if (this._fieldY > Defines.SPACE_HEIGHT)
			{
				this._state = FishStates.Floating;
				this._autoPilotTime = 0f;
				this._autoPilotLockTime = 0f;
			}
			else
			{
				this._state = FishStates.Swiming;
				this._autoPilotTime = 0.8f;
				this._autoPilotLockTime = 0.4f;
			}
			this._rotationSpeed = 0f;
		}

		// Panic and shock are cleared every boost frame, so the fish never shows them while
		// boosting.
		this._panicTime = 0;
		this._shockTime = 0;
	}

	/// <summary>
	/// Ballistic flight: the fish moves by _dir, gravity bends it, and the heading follows the
	/// velocity direction.
	/// </summary>
	private void UpdateFlying()
	{
		this._fieldX += this._dir.x * FishMain.time;
		this._fieldY -= this._dir.y * FishMain.time;
		// Falling below the water line goes back to swimming and ends every jump streak.
		if (this._fieldY < 0)
		{
			this._rotationSpeed = 0;
			this._state = FishStates.Swiming;
			this._blinkTime += 0.3f;

			Stats.instance.bubbleHopsStreak = 0;
            Stats.instance.turtleJumpsStreak = 0;
			Stats.instance.bubbleSpacePopsStreak = 0;
			Stats.instance.touchesFlyStreak = 0;
		}

		this._timeSinceLastJump += FishMain.time;
		// Holding a touch switches to the touched gravity, but only after about 1/15 s since the
		// last hop, so the start of a hop is not cut short.
		if (this._touched && this._timeSinceLastJump > 0.0666f)
		{
			this._dir.y += Defines.FISH_GRAVITY_TOUCHED * FishMain.time;
		}
		else
		{
			this._dir.y += Defines.FISH_GRAVITY_NORMAL * FishMain.time;
		}

		float tempAngle = NMMath.CalcAngleFromVector(this._dir);
		this._rotationDest = NMMath.RadiansToDegrees(tempAngle);

		this.scale = 1f;
	}

	/// <summary>
	/// Bubble physics in space: tap force and space gravity drive an up-positive vertical velocity,
	/// while forward motion follows the current heading.
	/// </summary>
	private void UpdateFloating()
	{
		// Force is added before it decays, so a fresh tap acts fully on its first frame.
		this._floatVelocityY += this._floatForceY * FishMain.time;

		this._floatVelocityY += Defines.FISH_GRAVITY_SPACE * FishMain.time;
		// The vertical velocity is capped at ±400 units per second.
		this._floatVelocityY = Mathf.Clamp(this._floatVelocityY, -400f, 400f);

		this._floatForceY -= Defines.FISH_SPACE_FORCE_REDUCTION * FishMain.time;
		if (this._floatForceY < 0)
		{
			this._floatForceY = 0;
		}

		this._rotationDest = 0f;
		
		float tempSpeed = this._speed + this._turboSpeed;
		float tempAngle = NMMath.DegreesToRadians(this._rotationCurrent);
		this._fieldX += Mathf.Cos(tempAngle) * tempSpeed * FishMain.time;
		this._fieldY -= Mathf.Sin(tempAngle) * tempSpeed * FishMain.time;

		this._fieldY += this._floatVelocityY * FishMain.time;

		// The bubble's lower edge meeting SKY_HEIGHT while falling bounces it back at 70% speed.
		if (this._fieldY - this._bubble.height * 1f < Defines.SKY_HEIGHT && this._floatVelocityY < 0)
		{
			this._floatVelocityY *= -0.7f;
			this._cloudTouchTime += FishMain.time;
		}
		else
		{
			this._cloudTouchTime = 0f;
		}
		// Contact time builds only while the bubble stays below the cloud line and falling; any
		// other frame resets it. The bubble flickers during contact and pops after more than 1 s
		// of it.
		if (this._cloudTouchTime > 0)
		{
			this._bubbleAlphaDest = Mathf.Sin(this._cloudTouchTime * 25f) * 0.5f + 0.5f;
		}
		else
		{
			this._bubbleAlphaDest = 1f;
		}
		if (this._cloudTouchTime > 1f)
		{
			this.PopBubble();
		}

		// Ceiling: the bubble's top edge may not pass the top of space, and reaching it stops all
		// vertical motion.
		if (this._fieldY + this._bubble.height * 0.5f >= Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT)
		{
			this._fieldY = Defines.SKY_HEIGHT + Defines.SPACE_HEIGHT - this._bubble.height * 0.5f;
			this._floatForceY = 0;
			this._floatVelocityY = 0;
		}

		this.scale = 1f;

		this.UpdateBubble();
	}

	/// <summary>
	/// Nothing moves while eaten; Update still keeps the timers and effects going.
	/// </summary>
	private void UpdateEaten()
	{}

	/// <summary>
	/// Two phases driven by _ufoProgress, which grows 3 per second. During the first third of a
	/// second the UFO glides onto the fish.
	/// </summary>
	private void UpdateBoardingUfo()
	{
		this._floatVelocityY = 0;

		this._floatForceY -= Defines.FISH_SPACE_FORCE_REDUCTION * FishMain.time;
		if (this._floatForceY < 0)
		{
			this._floatForceY = 0;
		}

		this._rotationDest = 0f;
		
		float tempSpeed = this._speed + this._turboSpeed;
		float tempAngle = NMMath.DegreesToRadians(this._rotationCurrent);
		this._fieldX += Mathf.Cos(tempAngle) * tempSpeed * FishMain.time;
		this._fieldY -= Mathf.Sin(tempAngle) * tempSpeed * FishMain.time;

		//Ufo enter effect
		this._ufoProgress += 3f * FishMain.time;
		if (this._ufoProgress < 1f)
		{
			float t = NMMath.EaseOutBack(this._ufoProgress);
			this._ufo.fieldX = NMMath.Lerp(this._ufoOffsetX, 0, t);
			this._ufo.fieldY = NMMath.Lerp(this._ufoOffsetY, 0, t);
		}
		else
		{
			// After that the whole fish shrinks: 1 - 3·EaseInBack of the time past 1, clamped at
			// 0. At 0 it switches to In_Ufo in the middle lane.
			float t = NMMath.EaseInBack(this._ufoProgress - 1f);
			this.scale = 1f - t * 3;
			this.scale = Mathf.Max(this.scale, 0);

			if (this.scale <= 0)
			{
				this._state = FishStates.In_Ufo;
				this._lane = 2;
				this._laneDest = 2;
				this._laneProgress = 0;
			}
		}
		// The alien sprite squashes and fades as progress grows, reaching 0 when the glide ends.
		this._ufo.alien.scaleY = 1-this._ufoProgress;
		this._ufo.alien.alpha = 1-this._ufoProgress;

		this._ufo.Update(FishMain.time, 0, 0);
	}

	/// <summary>
	/// The middle lane sits at HYPER_SPACE_POS. With laneSpacing 60, lane 0 is 120 below it and
	/// lane 4 is 120 above it.
	/// </summary>
	public float CalcLaneY(int lane)
	{
		return Defines.HYPER_SPACE_POS + (lane - 2) * this.laneSpacing;
	}

	/// <summary>
	/// Flies straight ahead while lane changes blend between lane heights. scale eases back to 1
	/// after the boarding shrink.
	/// </summary>
	private void UpdateInUfo()
	{
		this.scale = NMMath.Merge(this.scale, 1f, 10f * FishMain.time);
		// A gentle ±2.5° sway, copied onto the UFO, so fish and UFO tilt together.
		this._rotationDest = Mathf.Cos(Time.timeSinceLevelLoad * 2f) * 2.5f;

		this._ufo.rotation = this._fishContainer.rotation;

		if (this._lane != this._laneDest)
		{
			// 7 per second makes a lane change take about 0.14 s. _laneProgress stays at 1 or more
			// afterwards, until the next swipe resets it.
			this._laneProgress += FishMain.time * 7f;

			if (this._laneProgress >= 1f)
			{
				this._lane = this._laneDest;
			}
		}

		float tempSpeed = this._speed + this._turboSpeed;
		this._waveY = Mathf.Cos(this._ufoTime * 5f) * 5;
		this._fieldX += tempSpeed * FishMain.time;

		if (this._laneProgress > 0f)
		{
			float fromY = this.CalcLaneY(this._lane);
			float toY = this.CalcLaneY(this._laneDest);
			float tempY = NMMath.Lerp_ease(fromY, toY, this._laneProgress, EaseMethods.easeMethodInOutBack);

			// Wrapping from lane 0 to lane 4 goes down out of view first, by half a screen plus
			// twice the UFO height, then comes in from the top. The 4-to-0 wrap below does the
			// reverse.
			if (this._lane == 0 && this._laneDest == 4)
			{
				if (this._laneProgress < 0.5f)
				{
					toY = Defines.HYPER_SPACE_POS - Futile.screen.halfHeight - (this._ufo.height * 2);
					tempY = NMMath.Lerp_ease(fromY, toY, this._laneProgress * 2, EaseMethods.easeMethodInOutBack);
				}
				else
				{
					fromY = Defines.HYPER_SPACE_POS + Futile.screen.halfHeight + (this._ufo.height * 2);
					tempY = NMMath.Lerp_ease(fromY, toY, (this._laneProgress - 0.5f) * 2, EaseMethods.easeMethodInOutBack);
				}
			}
			else if (this._lane == 4 && this._laneDest == 0)
			{
				if (this._laneProgress < 0.5f)
				{
					toY = Defines.HYPER_SPACE_POS + Futile.screen.halfHeight + (this._ufo.height * 2);
					tempY = NMMath.Lerp_ease(fromY, toY, this._laneProgress * 2, EaseMethods.easeMethodInOutBack);
				}
				else
				{
					fromY = Defines.HYPER_SPACE_POS - Futile.screen.halfHeight - (this._ufo.height * 2);
					tempY = NMMath.Lerp_ease(fromY, toY, (this._laneProgress - 0.5f) * 2, EaseMethods.easeMethodInOutBack);
				}
			}

			// A ±5 bob driven by _ufoTime is added to whichever lane height applies.
			this._fieldY = this._waveY + tempY;
		}
		else
		{
			this._fieldY = this._waveY + this.CalcLaneY(this._lane);
		}

		this._ufo.Update(FishMain.time, 0, 0);
	}

	/// <summary>
	/// The demo only flaps the tail at a fixed rate; Update handles the demo position.
	/// </summary>
	private void UpdateDemo()
	{
		this._flipProgress += 10 * FishMain.time;
		this._tail.rotation = Mathf.Sin(this._flipProgress) * 10 - 10;
	}

	/// <summary>
	/// Four rings repeat a cycle of growing in, then shrinking and fading out, each a quarter cycle
	/// apart, with the whole group faded by the time left on the magnet.
	/// </summary>
	private void UpdateMagnets()
	{
		this._attractProgress += FishMain.time * 0.4f;
		if (this._attractProgress > 1f)
		{
			--this._attractProgress;
		}

		float tempProgress;
		float tempScale;
		float tempAlpha;
		float unFade = 1f;

		// Fades in over the first 0.5 s (at 0.25 s, unFade is 0.5). In the last 2.5 s it flickers
		// through the absolute sine of the time left.
		float tempTime = Defines.MAGNET_TIME - this._magneticTime;
		if (tempTime < 0.5f)
		{
			unFade = tempTime * 2f;
		}

		if (tempTime > Defines.MAGNET_TIME - 2.5f)
		{
			unFade = this._magneticTime / 2.5f;
			unFade = Mathf.Abs(Mathf.Sin(unFade * 25f));
		}

		for (int i = 0; i < this._magnets.Length; ++i)
		{
			// The phase offsets 0, 0.25, 0.5 and 0.75 wrap back into 0 to 1.
			tempProgress = this._attractProgress + i * 0.25f;
			if (tempProgress > 1f)
			{
				--tempProgress;
			}
			// Scale shrinks from 5 to 1 across each cycle, so the rings appear to be drawn in
			// toward the fish.
			tempScale = NMMath.Lerp(5f, 1f, NMMath.EaseInSine(tempProgress));
			if (tempProgress < 0.5f)
			{
				tempAlpha = NMMath.EaseInOutCubic(tempProgress * 2f);
			}
			else
			{
				tempAlpha = 1f - NMMath.EaseInQuad((tempProgress - 0.5f) * 2f);
			}

			this._magnets[i].color = Defines.WATER_COLOR;
			this._magnets[i].alpha = tempAlpha * unFade * 0.3f;
			this._magnets[i].scale = tempScale;
			this._magnets[i].rotation = NMMath.noise(i) * 360f + tempProgress * 180f;
		}
	}

	/// <summary>
	/// Five additive shield sprites with the same fade-in and end flicker as the magnets, each
	/// turning and pulsing at its own rate.
	/// </summary>
	private void UpdateShields()
	{
		this._shieldProgress += FishMain.time;

		float tempAlpha;
		float unFade = 1f;

		float tempTime = Defines.SHIELD_TIME - this._shieldTime;
		if (tempTime < 0.5f)
		{
			unFade = tempTime * 2f;
		}

		if (tempTime > Defines.SHIELD_TIME - 2.5f)
		{
			tempAlpha = this._shieldTime / 2.5f;
			unFade = Mathf.Abs(Mathf.Sin(tempAlpha * 25f));
		}

		for (int i = 0; i < this._shields.Length; ++i)
		{
			this._shields[i].color = Defines.WATER_COLOR;
			this._shields[i].alpha = 0.5f * unFade;
			// scaleX swings between 1.2 and 1.4, and scaleY is 2.6 minus scaleX, so one squashes
			// as the other stretches: 1.4 pairs with 1.2.
			this._shields[i].scaleX = 1.3f + Mathf.Sin(NMMath.noise(i) + this._shieldProgress * 5f) * 0.1f;
			this._shields[i].scaleY = 2.6f - this._shields[i].scaleX;
			this._shields[i].rotation = NMMath.noise(i) * 360f + this._shieldProgress * 180f * NMMath.noise(i);
		}
	}

	/// <summary>
	/// Three silhouettes spread a third of a cycle apart grow from 1× to 3× while fading in then
	/// out. They fade in over the first 0.25 s and out over the last 0.25 s.
	/// </summary>
	private void UpdateSilouettes()
	{
		this._silhouetteProgress += FishMain.time * 3f;
		if (this._silhouetteProgress > 1f)
		{
			--this._silhouetteProgress;
		}

		float tempProgress;
		float tempScale;
		float tempAlpha;
		float tempTime;
		float unFade = 1f;

		tempTime = Defines.TURBO_SILOUETTE_TIME - this._silouettesTime;
		if (tempTime < 0.25f)
		{
			unFade = tempTime * 4f;
		}
		else if (this._silouettesTime < 0.25f)
		{
			unFade = this._silouettesTime * 4f;
		}

		int total = this._silhouettes.Length;
		for (int i = 0; i < total; ++i)
		{
			tempProgress = this._silhouetteProgress + i * (1f / total);
			if (tempProgress > 1f)
			{
				--tempProgress;
			}
			tempScale = NMMath.Lerp(1f, 3f, tempProgress);
			if (tempProgress < 0.5f)
			{
				tempAlpha = NMMath.EaseInOutCubic(tempProgress * 2f);
			}
			else
			{
				tempAlpha = 1f - NMMath.EaseInQuad((tempProgress - 0.5f) * 2f);
			}
			if (this._isNitroActive)
			{
				// With nitro the colour hue follows each silhouette's phase offset, giving a
				// rainbow. Alpha is full with nitro and 30% otherwise.
				this._silhouettes[total - 1 - i].color = RXColor.ColorFromHSL((tempProgress - this._silhouetteProgress), 0.7f, 0.65f);
			}
			else
			{
				this._silhouettes[i].color = NMMath.GetColorFromHex(this._trailColor);
			}
			this._silhouettes[total - 1 - i].alpha = tempAlpha * unFade * (this._isNitroActive ? 1f : 0.3f);
			this._silhouettes[total - 1 - i].scale = tempScale;
			this._silhouettes[total - 1 - i].rotation = this._fishContainer.rotation;
		}
	}

	// Public funcs begin
	public void Update(float offsetX, float offsetY)
	{
		// Saved before any state change this frame, so callers can compare previousState with
		// state afterwards.
		this._previousState = this._state;

		// The extra speed target adds turbo, nitro and boost amounts as they apply. _turboSpeed
		// eases toward it.
		this._turboSpeedDest = this._isTurboActive ? Defines.FISH_TURBO_SPEED : 0f;
		this._turboSpeedDest += this._isNitroActive ? Defines.FISH_NITRO_SPEED : 0f;
		this._turboSpeedDest += this._state == FishStates.Boost ? Defines.FISH_BOOST_SPEED : 0f;
		this._turboSpeed = NMMath.Merge(this._turboSpeed, this._turboSpeedDest, 500f * FishMain.time);
		// Above the combined turbo+nitro level, meaning a boost is involved, the extra easing
		// steps make it faster, and faster still when slowing down.
		if (this._turboSpeedDest > Defines.FISH_TURBO_SPEED + Defines.FISH_NITRO_SPEED || this._turboSpeed > Defines.FISH_TURBO_SPEED + Defines.FISH_NITRO_SPEED)
		{
			if (this._turboSpeed < this._turboSpeedDest)
			{
				this._turboSpeed = NMMath.Merge(this._turboSpeed, this._turboSpeedDest, 1000f * FishMain.time);
			}
			else
			{
				this._turboSpeed = NMMath.Merge(this._turboSpeed, this._turboSpeedDest, 3000f * FishMain.time);
			}
		}
		
		if (this._touched)
		{
			this._touchTime += FishMain.time;
			this._noTouchTime = 0;
		}
		else
		{
			this._touchTime = 0;
			this._noTouchTime += FishMain.time;
		}
		
		// Each branch updates the timers that track time in water, air, space and UFO, then runs
		// that state's movement.
		if (this._state == FishStates.Swiming)
		{
			this._waterTime += FishMain.time;
			this._airTime = 0;
			this._spaceTime = 0;
			this._noSwimTime = 0;
			this._ufoTime = 0;

			Stats.instance.swimTimeGame += FishMain.time;
			this.UpdateSwiming();
		}
		else if (this._state == FishStates.Boost)
		{
			this._waterTime += FishMain.time;
			this._airTime = 0;
			this._spaceTime = 0;
			this._noSwimTime = 0;
			this._ufoTime = 0;

			Stats.instance.swimTimeGame += FishMain.time;
			this.UpdateBoost();
		}
		else if (this._state == FishStates.Flying)
		{
			this._waterTime = 0;
			this._bottomTime = 0;
			this._spaceTime = 0;
			this._airTime += FishMain.time;
			this._noSwimTime += FishMain.time;
			this._ufoTime = 0;

			Stats.instance.flyTimeGame += FishMain.time;
			this.UpdateFlying();
		}
		else if (this._state == FishStates.Floating)
		{
			this._waterTime = 0;
			this._bottomTime = 0;
			this._spaceTime += FishMain.time;
			this._airTime = 0;
			this._noSwimTime += FishMain.time;
			this._ufoTime = 0;

			Stats.instance.floatTimeGame += FishMain.time;
			this.UpdateFloating();
		}
		else if (this._state == FishStates.Eaten)
		{
			this._waterTime += FishMain.time;
			this._airTime = 0;
			this._bottomTime = 0;
			this._spaceTime = 0;
			this._noSwimTime = 0;
			this._ufoTime = 0;

			this.UpdateEaten();
		}
		else if (this._state == FishStates.Boarding_Ufo)
		{
			this._waterTime = 0;
			this._bottomTime = 0;
			this._spaceTime += FishMain.time;
			this._airTime = 0;
			this._noSwimTime += FishMain.time;
			this._ufoTime = 0;

			Stats.instance.floatTimeGame += FishMain.time;
			this.UpdateBoardingUfo();
		}
		else if (this._state == FishStates.In_Ufo)
		{
			this._waterTime = 0;
			this._bottomTime = 0;
			this._spaceTime = 0;
			this._airTime = 0;
			this._noSwimTime += FishMain.time;
			this._ufoTime += FishMain.time;

			this.UpdateInUfo();
		}
		else if (this._state == FishStates.Demo)
		{
			this._waterTime = 0;
			this._airTime = 0;
			this._bottomTime = 0;
			this._spaceTime = 0;
			this._noSwimTime = 0;

			this.UpdateDemo();
		}

		// The boost emitter follows the fish's field position.
		if (this.boostEmitter != null)
		{
			this.boostEmitter.sourcePosition.x = this._fieldX;
			this.boostEmitter.sourcePosition.y = this._fieldY;
		}

		// Each power-up timer counts down while positive and updates its sprites; its flag
		// attaches the sprites on the first frame and detaches them once it runs out.
		if (this._magneticTime > 0)
		{
			this._magneticTime -= FishMain.time;
			this.UpdateMagnets();
			if (!this._magnetsAttached)
			{
				for (int i = 0; i < this._magnets.Length; ++i)
				{
					this._bubbleContainer.AddChild(this._magnets[i]);
				}
				this._magnetsAttached = true;
			}
		}
		else if (this._magnetsAttached)
		{
			for (int i = 0; i < this._magnets.Length; ++i)
			{
				this._magnets[i].RemoveFromContainer();
			}
			this._magnetsAttached = false;
		}
		
		if (this._silouettesTime > 0)
		{
			this._silouettesTime -= FishMain.time;
			this.UpdateSilouettes();
			if (!this._silhouettesAttached)
			{
				for (int i = 0; i < this._silhouettes.Length; ++i)
				{
					this._silhouetteContainer.AddChild(this._silhouettes[i]);
				}
				this._silhouettesAttached = true;
			}
		}
		else if (this._silhouettesAttached)
		{
			for (int i = 0; i < this._silhouettes.Length; ++i)
			{
				this._silhouettes[i].RemoveFromContainer();
			}
			this._silhouettesAttached = false;
		}

		if (this._shieldTime > 0)
		{
			this._shieldTime -= FishMain.time;
			this.UpdateShields();
			if (!this._shieldsAttached)
			{
				for (int i = 0; i < this._shields.Length; ++i)
				{
					this._shieldContainer.AddChild(this._shields[i]);
				}
				this._shieldsAttached = true;
			}
		}
		else if (this._shieldsAttached)
		{
			for (int i = 0; i < this._shields.Length; ++i)
			{
				this._shields[i].RemoveFromContainer();
			}
			this._shieldsAttached = false;
		}

		if (this._invinsibleTime > 0)
		{
			this._invinsibleTime -= FishMain.time;
			// The shader goes back to normal the frame the invincibility timer drops below zero,
			// so the flicker cannot stop in its solid-colour phase.
			if (this._invinsibleTime < 0f)
			{
				this.UpdateShaders(FShader.Basic);
			}
		}

		if (this._panicTime > 0)
		{
			this._panicTime -= FishMain.time;
		}

		if (this._shockTime > 0)
		{
			this._shockTime -= FishMain.time;
		}

		if (this._shakeTime > 0)
		{
			this._shakeTime -= FishMain.time;
		}

		// Idle blinks add 0.1 s of closed eyes. Hits add longer blinks the same way through
		// _blinkTime.
		this._nextBlinkIn -= FishMain.time;
		if (this._nextBlinkIn < 0)
		{
			this._blinkTime += 0.1f;
			this._nextBlinkIn = NMRandom.Range(1f, 4f);
		}
		if (this._blinkTime > 0)
		{
			this._blinkTime -= FishMain.time;
		}
		
		this.UpdateElements();

		// The heading eases toward its target before the container shows it together with the hop
		// tilt and the spin.
		this._rotationCurrent = NMMath.Merge(this._rotationCurrent, this._rotationDest, 250 * FishMain.time);
		this._fishContainer.rotation = this._rotationCurrent + this._rotationVisual + this._rotationSpinning;

		this._splashTime -= FishMain.time;
		
		if (this._isSpinning)
		{
			// Spins at 1000°/s. The value wraps by 360 so it stays within one turn of zero: from
			// -360 to 0 for a forward spin, and from 0 to 360 for a backward one.
			this._rotationSpinning += 1000 * this._spinDir * FishMain.time;

			if (this._spinDir > 0)
			{
				if (this._rotationSpinning > 0)
				{
					this._rotationSpinning -= 360f;
				}
			}
			else
			{
				if (this._rotationSpinning < 0)
				{
					this._rotationSpinning += 360f;
				}
			}
		}
		else if (this._rotationSpinning != 0)
		{
			// When spinning stops, the turn still finishes in the same direction and snaps to 0 on
			// reaching it: from -90 forward, that takes 0.09 s.
			this._rotationSpinning += 1000 * this._spinDir * FishMain.time;

			if (this._spinDir > 0)
			{
				if (this._rotationSpinning > 0)
				{
					this._rotationSpinning = 0;
				}
			}
			else if (this._rotationSpinning < 0)
			{
				this._rotationSpinning = 0;
			}
		}

		// A hop lasts 0.2 s and lifts the body by up to 15% of its height.
		if (this._bubbleHopping)
		{
			this._bubbleHopProgress += FishMain.time * 5f;
			this._fishContainer.y = Mathf.Sin(this._bubbleHopProgress * (float)System.Math.PI) * this._bodyNormal.height * 0.15f;
			this._rotationVisual = -Mathf.Sin(NMMath.C_curve(this._bubbleHopProgress)) * 10f;
			if (this._bubbleHopProgress >= 1f)
			{
				this._fishContainer.y = 0;
				this._bubbleHopProgress = 0;
				this._bubbleHopping = false;
			}
		}

		this._particleSystem.Update(FishMain.time, 0, 0);

		// Demo drifts ±130 around fieldX, ignoring camera offsets, and faces its direction of
		// travel by easing scaleX toward ±2. Here this.rotation is the Fry property, so it writes
		// _rotationCurrent.
		if (this._state == FishStates.Demo)
		{
			float tempLastX = this.x;
			this.x = this._fieldX + Mathf.Sin(Time.realtimeSinceStartup * 0.5f) * 130f;
			this.y = this._fieldY + Mathf.Cos(Time.realtimeSinceStartup * 5f) * 3f;
			this.rotation = Mathf.Sin(Time.realtimeSinceStartup * 5f) * 5f;
			if (tempLastX < this.x)
			{
				this.scaleX = NMMath.Merge(this.scaleX, 2f, 20f * FishMain.time);
			}
			else
			{
				this.scaleX = NMMath.Merge(this.scaleX, -2f, 20f * FishMain.time);
			}
		}
		else
		if (this._shakeTime > 0 || this._panicTime > 0 || this._shockTime > 0)
		{
			// Shake size is 0.5 to 1.5 units, from the larger of the shake and panic timers,
			// reaching full size at 0.25 s or more.
			float tempShake = Mathf.Max(this._shakeTime, this._panicTime);
			tempShake = Mathf.Lerp(0.5f, 1.5f, NMMath.EaseInCirc(Mathf.Clamp01(tempShake / 0.25f)));
			this.x = this._fieldX - offsetX + NMRandom.Range(-tempShake, tempShake);
			this.y = this._fieldY - offsetY + NMRandom.Range(-tempShake, tempShake);
		}
		else
		{
			// The normal case: screen position is field position minus the camera offsets passed
			// in.
			this.x = this._fieldX - offsetX;
			this.y = this._fieldY - offsetY;
		}
	}

	// Public prpertys begin
	public virtual float width
	{
		get
		{
			return this._width;
		}
	}

	public virtual float height
	{
		get
		{
			return this._height;
		}
	}

	public virtual float fieldX
	{
		get
		{
			return this._fieldX;
		}
		set
		{
			this._fieldX = value;
		}
	}

	public virtual float fieldY
	{
		get
		{
			return this._fieldY;
		}
		set
		{
			this._fieldY = value;
		}
	}

	public virtual float hopY
	{
		get
		{
			return this._fishContainer.y;
		}
	}
	
	/// <summary>
	/// Changing the touch state zeroes the rotation speed, so steering toward the new direction
	/// starts from rest.
	/// </summary>
	public virtual bool touched
	{
		get
		{
			return this._touched;
		}
		set
		{
			if (this._touched != value)
			{
				this._rotationSpeed = 0;
			}
			this._touched = value;
		}
	}

	public virtual float speed
	{
		get
		{
			return this._speed;
		}
		set
		{
			this._speed = value;
		}
	}

	public virtual float totalSpeed
	{
		get
		{
			return this._speed + this._turboSpeed;
		}
	}

	/// <summary>
	/// How much the full extra speed (turbo + nitro + boost) adds, as a multiple of max speed.
	/// </summary>
	public virtual float extraSpeedRatio
	{
		get
		{
			return (Defines.FISH_TURBO_SPEED + Defines.FISH_NITRO_SPEED + Defines.FISH_BOOST_SPEED) / Defines.FISH_MAX_SPEED;
		}
	}

	/// <summary>
	/// The current extra speed as a fraction of the full turbo + nitro + boost amount.
	/// </summary>
	public virtual float extraSpeedFrac
	{
		get
		{
			return this._turboSpeed / (Defines.FISH_TURBO_SPEED + Defines.FISH_NITRO_SPEED + Defines.FISH_BOOST_SPEED);
		}
	}

	public virtual float speedFrac
	{
		get
		{
			return this._speed / Defines.FISH_MAX_SPEED;
		}
	}

	/// <summary>
	/// How far the heading is tilted, as a fraction of the maximum angle; UpdateBoost needs it
	/// under 0.025 to end a boost.
	/// </summary>
	public virtual float angleFrac
	{
		get
		{
			return Mathf.Abs(this._rotationCurrent) / Defines.FISH_ROTATION_MAX_ANGLE;
		}
	}

	public virtual Vector2 dir
	{
		get
		{
			return this._dir;
		}
	}

	public virtual float maxDepth
	{
		get
		{
			return this._maxDepth;
		}
		set
		{
			this._maxDepth = value;
		}
	}

	public virtual bool isTurboActive
	{
		get
		{
			return this._isTurboActive;
		}
		set
		{
			this._isTurboActive = value;
		}
	}
	
	public virtual bool isNitroActive
	{
		get
		{
			return this._isNitroActive;
		}
		set
		{
			this._isNitroActive = value;
		}
	}
	
	/// <summary>
	/// Covers shields and the invincibility after hits; boosting is not included.
	/// </summary>
	public virtual bool isInvincible
	{
		get
		{
			return this._shieldTime > 0f || this._invinsibleTime > 0f;
		}
	}
	
	public virtual bool isSpinning
	{
		get
		{
			return this._isSpinning;
		}
	}

	public virtual float spinDirection
	{
		get
		{
			return this._spinDir;
		}
	}

	public virtual float airTime
	{
		get
		{
			return this._airTime;
		}
	}

	public virtual float noSwimTime
	{
		get
		{
			return this._noSwimTime;
		}
	}

	public virtual float waterTime
	{
		get
		{
			return this._waterTime;
		}
	}

	public virtual float spaceTime
	{
		get
		{
			return this._spaceTime;
		}
	}

	public virtual float ufoTime
	{
		get
		{
			return this._ufoTime;
		}
	}

	public virtual float splashTime
	{
		get
		{
			return this._splashTime;
		}
	}

	public virtual float maxSplashTime
	{
		get
		{
			return this._maxSplashTime;
		}
	}

	public virtual float bottomTime
	{
		get
		{
			return this._bottomTime;
		}
	}

	/// <summary>
	/// Reads and writes the fish heading (_rotationCurrent), not the container's own rotation, and
	/// marks the matrix dirty.
	/// </summary>
	public float rotation
	{
		get
		{
			return this._rotationCurrent;
		}
		set
		{
			this._rotationCurrent = value;
			this._isMatrixDirty = true;
		}
	}

	public FishStates state
	{
		get
		{
			return this._state;
		}
	}

	public FishStates previousState
	{
		get
		{
			return this._previousState;
		}
	}

	public Bubble bubble
	{
		get
		{
			return this._bubble;
		}
	}

	public string themeName
	{
		get
		{
			return this._themeName;
		}
	}

	public string itemName
	{
		get
		{
			return this._itemName;
		}
	}

	public string hatName
	{
		get
		{
			return this._hatName;
		}
	}

	public uint trailColor
	{
		get
		{
			return this._trailColor;
		}
	}

	public float panicTime
	{
		get
		{
			return this._panicTime;
		}
		set
		{
			this._panicTime = value;
		}
	}

	public float shockTime
	{
		get
		{
			return this._shockTime;
		}
		set
		{
			this._shockTime = value;
		}
	}

	/// <summary>
	/// True in the Boost state, and also afterwards while the extra speed is still above turbo plus
	/// 1.1 × nitro as it eases back down.
	/// </summary>
	public bool boosting
	{
		get
		{
			return this._state == FishStates.Boost || this._turboSpeed > Defines.FISH_TURBO_SPEED + Defines.FISH_NITRO_SPEED * 1.1f;
		}
	}

	public float magnaticTime
	{
		get
		{
			return this._magneticTime;
		}
		set
		{
			this._magneticTime = value;
		}
	}

	public float autoPilotTime
	{
		get
		{
			return this._autoPilotTime;
		}
	}

	public float shieldTime
	{
		get
		{
			return this._shieldTime;
		}
	}

	public float touchTime
	{
		get
		{
			return this._touchTime;
		}
	}

	public float noTouchTime
	{
		get
		{
			return this._noTouchTime;
		}
	}

	public float shakeTime
	{
		get
		{
			return this._shakeTime;
		}
	}
}
