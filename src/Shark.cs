/*
 * Runs a pursuing shark as a per-frame state machine: it waits, pursues, chases and gets a last
 * chance, then eats fry; after EscapeUsed it fights, spits fry out, is knocked out and returns to
 * pursuit. Update must be called each frame after fry is assigned. In most states it places the
 * shark _distance behind fry, steers toward fry and turns field coordinates into screen position
 * using the caller's offsets. In Done and Fighting the shark swims on its own heading and carries
 * fry with it. Countdown timers for bite, blink, wink, snap and shake choose the body frame and
 * which overlays show.
 */
using UnityEngine;

public class Shark : FContainer {
	public delegate void SharkEventHandler(Shark shark);
	/// <summary>
	/// Raised once, when the fight ends, just before fry is spat out.
	/// </summary>
	public event SharkEventHandler Spit;
	
	private SharkStates _state;
	private float _stateTime;
	/// <summary>
	/// Field-space position; screen x and y are these minus Update's offsets, and fieldY is clamped
	/// to at most -30 each frame.
	/// </summary>
	public float fieldX, fieldY;
	/// <summary>
	/// In most states fieldX is fry.fieldX minus _distance, and _distance is merged toward
	/// _distanceDest.
	/// </summary>
	private float _distance, _distanceDest;
	/// <summary>
	/// Seconds of open mouth left; the frame it runs out closes the mouth and, outside Knocked_Out,
	/// plays a snap.
	/// </summary>
	private float _bite;
	
	private FAtlasElement[] _frameElements;
	
	private Vector2 _dir;
	
	private float _rotationDest;
	private float _rotationSpeed;
	
	public float maxDepth;
	
	public Fry fry;

    private FSprite _snap;
	private SharkBody _body;
	private FSprite _blink;
	private FSprite _wink;
	private float _winkTime;
	
	private float _blinkTime;
	private float _nextBlinkIn;
	private float _shakeTime;
	
	private bool _snapping;
	private float _snapProgress;
	
	/// <summary>
	/// Fight length in seconds; the second and third hits fire at 52.5% and 99% of it.
	/// </summary>
	private float _fightTime = 1f;
	private ParticleSystems _particleSystem;
	private FContainer _particlesBackground;
	private FContainer _particlesForeground;
	
	public Shark() {
		fieldX = -750;
		fieldY = Defines.WATER_DEPTH * 0.5f;
		rotation = 0;
		_rotationDest = 0;
		AddChild(_snap = new FSprite("Shark_Snap"));
		AddChild(_body = new SharkBody());
		AddChild(_blink = new FSprite("Shark_Blink"));
		AddChild(_wink = new FSprite("Shark_Wink"));
		_snap.isVisible = false;
		_blink.isVisible = false;
		_wink.isVisible = false;
		
		_frameElements = new FAtlasElement[3];
		_frameElements[0] = Futile.atlasManager.GetElementWithName("Shark_0");
		_frameElements[1] = Futile.atlasManager.GetElementWithName("Shark_1");
		_frameElements[2] = Futile.atlasManager.GetElementWithName("Shark_2");
		
		_particleSystem = new ParticleSystems(8, 8);
		AddChild(_particlesBackground = new FContainer());
		AddChild(_particlesForeground = new FContainer());
		
		SetState(SharkStates.Waiting);
	}
	
	/// <summary>
	/// Acts only after fry has been eaten, starting the fight that ends with fry spat out.
	/// </summary>
	public void EscapeUsed() {
		if (_state == SharkStates.Done) {
			SetState(SharkStates.Fighting);	
		}
	}
	
	public void Wink() {
		SoundPlayer.instance.PlaySound("Shark_Blink");
		_winkTime = .5f;
	}
	
	private void SetFrame(int frameNr) {
		_body.element = _frameElements[frameNr];
	}
	
	private void SetState(SharkStates newState) {
		_state = newState;
		_stateTime = 0;
	}
	
	/// <summary>
	/// Accumulates _rotationDest toward the given depth. The turn speed resets on a change of
	/// direction, grows at a tenth of the fish rate and is capped at FISH_ROTATION_SPEED, and the
	/// target is clamped to 30% of the fish maximum angle.
	/// </summary>
	private void AutoPilot(float depth) {
		// A positive rotation lowers fieldY through the sine step in Update, so a shark above the
		// depth is turned positive.
		if (fieldY > depth) { // go down
			if (_rotationSpeed < 0) _rotationSpeed = 0;
			_rotationSpeed += Defines.FISH_ROTATION_ACC_SPEED * .1f * FishMain.time;
			if (_rotationSpeed > Defines.FISH_ROTATION_SPEED) _rotationSpeed = Defines.FISH_ROTATION_SPEED;
			_rotationDest += _rotationSpeed * FishMain.time;	
			if (_rotationDest > Defines.FISH_ROTATION_MAX_ANGLE * .3f) {
				_rotationDest = Defines.FISH_ROTATION_MAX_ANGLE * .3f;
			}
		} else { // go up
			if (_rotationSpeed > 0) _rotationSpeed = 0;
			_rotationSpeed -= Defines.FISH_ROTATION_ACC_SPEED * .1f * FishMain.time;
			if (_rotationSpeed < -Defines.FISH_ROTATION_SPEED) _rotationSpeed = -Defines.FISH_ROTATION_SPEED;
			_rotationDest += _rotationSpeed * FishMain.time;
			if (_rotationDest < -Defines.FISH_ROTATION_MAX_ANGLE * .3f) {
				_rotationDest = -Defines.FISH_ROTATION_MAX_ANGLE * .3f;
			}
		}
	}
	
	public void Update(float offsetX, float offsetY) {
		// Kept so the Fighting timeline can detect the frame in which _stateTime crosses each hit
		// moment and fire each hit once.
		float prevTime = _stateTime;
		_stateTime += FishMain.time;
		
		_body.Update(FishMain.time);
		
		// Boost makes the shark fall back four times faster.
		float speedMultiplier = (fry.state == FishStates.Boost) ? 4 : 1;
		
		switch(_state) {
			case SharkStates.Waiting:
				_distance = Defines.SHARK_START_DISTANCE;
				if (_stateTime >= Defines.SHARK_WAIT_TIME) SetState(SharkStates.Pursuit);
				break;
			case SharkStates.Pursuit:
				float prevDist = _distance;
				// Turbo or boost pushes the shark back; once it reaches the start distance it is
				// pinned there, and prevDist is matched so the appear sound stays silent.
				if (fry.isTurboActive || fry.state == FishStates.Boost) {
					if (_distance < Defines.SHARK_START_DISTANCE) {
						_distance += Defines.FISH_MAX_SPEED * speedMultiplier * .005f;
					} else {
						_distance = Defines.SHARK_START_DISTANCE;
						prevDist = _distance;
					}
				} else {
					// Not scaled by frame time: each call closes 0.5% of max speed plus 0.5% of
					// fry's shortfall from max speed. At full speed it closes 0.005 ×
					// FISH_MAX_SPEED per call.
					_distance -= (Defines.FISH_MAX_SPEED-fry.speed) * .005f + .005f * Defines.FISH_MAX_SPEED;
				}
				// Plays on the call where the distance first leaves the start distance.
				if (prevDist == Defines.SHARK_START_DISTANCE && _distance != Defines.SHARK_START_DISTANCE) SoundPlayer.instance.PlaySound("Shark_Appear");
				if (_distance < Defines.SHARK_PURSUIT_DISTANCE) {
					SetState(SharkStates.Chase);	
				}
				fieldX = fry.fieldX-_distance;
				break;
			case SharkStates.Chase:
				if (fry.isTurboActive || fry.state == FishStates.Boost) {
					_distanceDest = Defines.SHARK_PURSUIT_DISTANCE;
					_distance = NMMath.Merge(_distance, _distanceDest, Defines.SHARK_SPEED_DOWN * speedMultiplier * FishMain.time);
					if (_distance <= Defines.SHARK_PURSUIT_DISTANCE) {
						SetState(SharkStates.Pursuit);
					}
				} else {
					_distanceDest = Defines.SHARK_CHASE_DISTANCE;
					_distance = NMMath.Merge(_distance, _distanceDest, Defines.SHARK_SPEED_UP * FishMain.time);
					// Entering Last_Chance needs fry at or below 81% of max speed; the warning
					// plays twice, half a second apart.
					if (_distance >= Defines.SHARK_LAST_CHANCE_DISTANCE && fry.speed <= Defines.FISH_MAX_SPEED * 0.81f) {
						SoundPlayer.instance.PlaySound("Shark_Warning");
						SoundPlayer.instance.PlaySoundDelayed("Shark_Warning", 0.5f);
						SetState(SharkStates.Last_Chance);
					}
				}
				fieldX = fry.fieldX-_distance;
				break;
			case SharkStates.Last_Chance:
				if (fry.isTurboActive || fry.state == FishStates.Boost) {
					_distanceDest = Defines.SHARK_CHASE_DISTANCE;
					_distance = NMMath.Merge(_distance, _distanceDest, Defines.SHARK_SPEED_DOWN * speedMultiplier * FishMain.time * 2);
					// Falling back to the chase distance returns the shark to Chase.
					if (_distanceDest <= _distance) {
						SetState(SharkStates.Chase);
					}
				} else {
					_distanceDest = Defines.SHARK_LAST_CHANCE_DISTANCE;
					_distance = NMMath.Merge(_distance, _distanceDest, Defines.SHARK_SPEED_UP * FishMain.time);
					// Eating needs the target distance reached, a slow fry and fry.fieldY below
					// zero.
					if (_distanceDest >= _distance && fry.speed <= Defines.FISH_MAX_SPEED * 0.81f && fry.fieldY < 0) {
						SetState(SharkStates.Eating);
                        SoundPlayer.instance.PlaySound("Shark_Snap");
						SoundPlayer.instance.PlaySoundDelayed("Voice_Shark_Eat", 0.7f);
					}
					// Within 75 units of fry vertically, each call where NMRandom.Int(100) is
					// below 3 starts a 0.3 second bite.
					if (Mathf.Abs(fieldY-fry.fieldY) < 75 && NMRandom.Int(100) < 3) {
						_bite = 0.3f;
					}
				}
				fieldX = fry.fieldX-_distance;
				break;
			case SharkStates.Eating:
				_distanceDest = 0;
				// Closes at 300 units per second with the mouth held open; at zero, fry is hidden
				// and eaten.
				_distance = NMMath.Merge(_distance, _distanceDest, 300 * FishMain.time);
				_bite = 0.5f;
				if (_distanceDest >= _distance) {
					// The tiny remainder lets the bite countdown end about a frame later, which
					// closes the mouth and plays the snap.
					_bite = 0.01f;
					fry.alpha = 0f;
					fry.Eat();
					SetState(SharkStates.Done);
				}
				fieldX = fry.fieldX-_distance;
				break;
			case SharkStates.Done:
				// Swims at fish max speed along its own heading, dragging fry along and keeping
				// the eyes unblinked.
				float sharkMultiplier = Defines.FISH_MAX_SPEED;
				float radians = NMMath.DegreesToRadians(rotation);
				fieldX += Mathf.Cos(radians) * sharkMultiplier * FishMain.time;
				fieldY -= Mathf.Sin(radians) * sharkMultiplier * FishMain.time;
				
				fry.fieldX = fieldX;
				fry.fieldY = fieldY;
				
				_blinkTime = -1;
				
				AutoPilot(maxDepth*.5f);
				break;
			case SharkStates.Fighting:
				float sharkMultiplier2 = Defines.FISH_MAX_SPEED;
				float radians2 = NMMath.DegreesToRadians(rotation);
				fieldX += Mathf.Cos(radians2) * sharkMultiplier2 * FishMain.time;
				fieldY -= Mathf.Sin(radians2) * sharkMultiplier2 * FishMain.time;
				
				fry.fieldX = fieldX;
				fry.fieldY = fieldY;
				
				AutoPilot(maxDepth*.5f);
				
				// The first hit comes at 0.1 s. Each hit sets a 0.3 s blink and a 0.2 s shake,
				// spawns a hit effect at a left, centre or right offset and plays a punch.
				if (prevTime <= .1f && _stateTime >= .1f) {
					_blinkTime = .3f;
					_shakeTime = .2f;
					Effects.CreateHit(_particleSystem, _particlesForeground, _particlesBackground, new Vector2(-30+NMRandom.Range(-5,5), NMRandom.Range(-15,15)), NMMath.GetColorFromHex(0xFB455Fu), "Blam");
					SoundPlayer.instance.PlaySound("Punch", NMRandom.Range(1f, 1.2f), 1f);
				}
				
				if (prevTime < _fightTime*.525f && _stateTime >= _fightTime*.525f) {
					_blinkTime = .3f;
					_shakeTime = .2f;
					Effects.CreateHit(_particleSystem, _particlesForeground, _particlesBackground, new Vector2(5+NMRandom.Range(-5,5), NMRandom.Range(-15,15)), NMMath.GetColorFromHex(0xF5FB45u), "Pow");
					SoundPlayer.instance.PlaySound("Punch", NMRandom.Range(1f, 1.2f), 1f);
				}
				
				if (prevTime < _fightTime*.99f && _stateTime >= _fightTime*.99f) {
					_blinkTime = .3f;
					_shakeTime = .2f;
					Effects.CreateHit(_particleSystem, _particlesForeground, _particlesBackground, new Vector2(35+NMRandom.Range(-5,5), NMRandom.Range(-15,15)), NMMath.GetColorFromHex(0xFB455Fu), "Slam");
					SoundPlayer.instance.PlaySound("Punch", NMRandom.Range(1f, 1.2f), 1f);
				}
				
				// After 1.5 s fry is released at the shark's position and heading. The distance
				// restarts at zero, so the knocked-out drift begins at fry.
				if (_stateTime > 1.5f) {
					_bite = 0.5f;
					_distance = 0;
					_distanceDest = 0;
					if (Spit != null) Spit(this);
					SoundPlayer.instance.PlaySound("Voice_Shark_Burp");
					fry.SpitOut(fieldX, fieldY, _rotationDest);
					SetState(SharkStates.Knocked_Out);	
				}
				break;
			case SharkStates.Knocked_Out:
				// Drifts back at 250 units per second; after 5 s it resumes pursuit from the start
				// distance with frame 0.
				_distance += 250 * FishMain.time;
				fieldX = fry.fieldX-_distance;
				
				_blinkTime = -1;
				
				if (_stateTime > 5) {
					SetFrame(0);
					_distance = Defines.SHARK_START_DISTANCE;
					SetState(SharkStates.Pursuit);	
				}
				break;
		}
		
		_winkTime -= FishMain.time;
		_wink.isVisible = (_winkTime > 0);
		
		_nextBlinkIn -= FishMain.time;
		if (_nextBlinkIn < 0) {
			// Every 1 to 4 s a blink is added, but only in Chase and Last_Chance.
			if (_state == SharkStates.Chase || _state == SharkStates.Last_Chance) _blinkTime += .1f;
			_nextBlinkIn = NMRandom.Range(1f, 4f);
		}
		
		if (_blinkTime > 0) _blinkTime -= FishMain.time;
		// A wink hides the blink overlay.
		_blink.isVisible = (_blinkTime > 0 && _winkTime <= 0);
		
		// Frame 2 shows near the end of the fight and while knocked out once the bite is over.
		// Otherwise a running bite shows frame 1, and its end returns to frame 0 and starts a snap
		// that is counted in stats.
		if ((_state == SharkStates.Fighting && _stateTime > _fightTime*.95f) || (_state == SharkStates.Knocked_Out && _bite <= 0)) {
			SetFrame(2);
			_wink.isVisible = false;
			_blink.isVisible = false;
		} else if (_bite > 0) {
			_bite -= FishMain.time;
			if (_bite > 0) {
				SetFrame(1);
				_wink.isVisible = false;
				_blink.isVisible = false;
			} else {
				SetFrame(0);
				if (_state != SharkStates.Knocked_Out) {
					_snap.isVisible = true;
					_snapping = true;
					_snapProgress = 0;
                    SoundPlayer.instance.PlaySound("Voice_Shark_Bite");
					Stats.instance.sharkSnapsGame++;
					Stats.instance.sharkSnapsTotal++;
				}
			}
		}
		
		if (_snapping) {
			// The snap lasts 0.1 s, fading from 0.5 alpha to 0 while scaling from 0.8 to 1.1.
			_snapProgress += FishMain.time*10;
			_snap.alpha = NMMath.Lerp_ease(.5f, 0, _snapProgress, EaseMethods.easeMethodInQuint);
			_snap.scale = NMMath.Lerp_ease(.8f, 1.1f, _snapProgress, EaseMethods.easeMethodOutQuint);
			_snap.color = _body.color;
			if (_snapProgress >= 1) {
				_snap.isVisible = false;
				_snapping = false;
			}
		}
		
		// Outside Done and Fighting the shark steers toward fry's depth and moves vertically at
		// SHARK_UP_DOWN_SPEED along its heading.
		if (_state != SharkStates.Done && _state != SharkStates.Fighting) {
			AutoPilot(fry.fieldY);
			
			float radians = NMMath.DegreesToRadians(rotation);
			fieldY -= Mathf.Sin(radians) * Defines.SHARK_UP_DOWN_SPEED * FishMain.time;
		}
		if (fieldY > -30) fieldY = -30;
		
		if (_state != SharkStates.Done && _state != SharkStates.Fighting) {
			_dir.x = fry.fieldX-fieldX;
			_dir.y = -(fry.fieldY-fieldY);
			// The angle toward fry, with y negated, is scaled to 40% before being turned into
			// degrees.
			_rotationDest = NMMath.RadiansToDegrees(NMMath.CalcAngleFromVector(_dir) * .4f);
		}
		// Rotation follows the target at 150 degrees per second.
		rotation = NMMath.Merge(rotation, _rotationDest, 150 * FishMain.time);
		
		_particleSystem.Update(FishMain.time, 0, 0);
		
		float shakeX = 0;
		float shakeY = 0;
		if (_shakeTime > 0) {
			shakeX = NMRandom.Range(-4, 4);
			shakeY = NMRandom.Range(-4, 4);
			_shakeTime -= FishMain.time;
		}
		
		// The shake adds up to 4 units of random jitter on each axis.
		x = fieldX-offsetX + shakeX;
		y = fieldY-offsetY + shakeY;
	}
	
	public float bite{get{return _bite;}}
	public float distance{get{return _distance;}}
	/// <summary>
	/// Taken from the current frame's source size.
	/// </summary>
	public float width{get{return _body.element.sourceSize.x;}}
	public float shakeTime{get{return _shakeTime;}}
	
	public SharkStates state{get{return _state;}}
}
