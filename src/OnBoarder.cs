/*
 * Shows a hint panel with an animated hand, pulsing touch rings and localized instruction text on
 * a sliced background. The constructor picks the text rows and toggle interval by type, lays
 * everything out through nested spacers, then registers Update to run each frame. Update flips a
 * touch on/off state, either on a fixed timer (message types) or from the fry's touch and no-touch
 * times (Demo_Swim), and counts each flip in onOffsDone. It eases _touchProgress toward that
 * state, and the rings, hand offset, shadow and the Demo_Swim labels all follow it. For Demo_Swim,
 * fry must be assigned before the first Update runs.
 */
using UnityEngine;


public class OnBoarder : FContainer 
{
	public Fry fry;
	private OnBoarderTypes _onboarderType;
	private FSliceSprite _background;
	private FSprite[] _handTouches;
	private FSprite _handShadow;
	private FSprite _hand;
	
	private FLabelShadow _labelTouch;
	private FLabelShadow _labelHold;
	private FLabelShadow _labelRelease;
	
	private float _handX;
	private float _handY;
	
	private bool _touchOn = false;
	private float _touchTimer;
	private float _touchTime;
	private float _touchProgress = 0f;
	
	private float _handTouchesProgress = 0f;
	
	private Color _highlightColor;

	/// <summary>
	/// Incremented once per on/off flip in Update; it is public so outside code can read how many
	/// flips have happened.
	/// </summary>
	public int onOffsDone = 0;
	
//----------------------------------------------------------------------------

	public OnBoarder(OnBoarderTypes type) 
	{
		_onboarderType = type;
		
		_highlightColor = NMMath.GetColorFromHex(0xF34D47);

		_background = new FSliceSprite("Hand_Background", 300, 100, 10, 10, 10, 10);
		
		FSpacer textSpacer = new FSpacer(FSpacerType.Vertical, false);
		textSpacer.spacing = -3;
		
		switch(type)
		{
			case OnBoarderTypes.Demo_Swim:
			case OnBoarderTypes.Message_Swim:
				SetupSwim(textSpacer);
				break;
			case OnBoarderTypes.Message_Fly:
				SetupFly(textSpacer);
				break;
			case OnBoarderTypes.Message_Float:
				SetupFloat(textSpacer);
				break;
		}
		
		textSpacer.UpdatePositions();
		
		FSpacer rightSpacer = new FSpacer(FSpacerType.Horizontal, false);
		rightSpacer.spacing = Defines.GUI_SPACING * 2;
		
		rightSpacer.marginTop = Defines.GUI_SPACING;
		rightSpacer.marginBottom = Defines.GUI_SPACING * 2;
		rightSpacer.marginLeft = Defines.GUI_SPACING * 3;
		rightSpacer.marginRight = Defines.GUI_SPACING * 2;		
		
		
		
		_hand = new FSprite("Hand");
		
		rightSpacer.AddStaticChild(_background);
		rightSpacer.AddChild(_hand);
		rightSpacer.AddChild(textSpacer);
		
		rightSpacer.UpdatePositions();
		
		_background.width = rightSpacer.width + Defines.GUI_SPACING * 2;
		_background.height = rightSpacer.height;
		

		
		// The three rings share one spot offset from the hand (-9, +14), set by hand rather than
		// by the spacer, and are pushed behind the hand.
		_handTouches = new FSprite[3];
		
		for(int i = 0; i < _handTouches.Length; ++i)
		{
			_handTouches[i] = new FSprite("Hand_Touch");
			_handTouches[i].x = _hand.x - 9;
			_handTouches[i].y = _hand.y + 14;
			rightSpacer.AddStaticChild(_handTouches[i]);
			_handTouches[i].MoveToBack();
		}
		
		// Runs before _touchProgress is set to 1, so the rings start with zero alpha until the
		// first Update.
		UpdateTouches();
		
		
		_handShadow = new FSprite("Hand_Shadow");
		_handShadow.x = _hand.x;
		_handShadow.y = _hand.y;
		_handShadow.color = NMMath.GetColorFromHex(0x000000);
		_handShadow.alpha = 0.5f;
		
		rightSpacer.AddStaticChild(_handShadow);
		_handShadow.MoveToBack();
		
		// Called after the rings and shadow were moved back, so the background ends up behind
		// everything.
		_background.MoveToBack();
		
		AddChild(rightSpacer);

		// The hand's laid-out rest position; Update offsets the hand from this point.
		_handX = _hand.x;
		_handY = _hand.y;
		
		_touchOn = true;
		_touchProgress = 1f;
		
		// _touchTime was already set by the chosen Setup method, so the first timed flip comes
		// after one full interval.
		_touchTimer = _touchTime;
		
		// Keeps the panel at least 1.8 hand heights tall when the text is short.
		if(_background.height < _hand.height * 1.8f)
		{
			_background.height = _hand.height * 1.8f;
		}		
		
		ListenForUpdate(this.Update);
	}
//----------------------------------------------------------------------------
	private void SetupSwim(FSpacer textSpacer)
	{
		FSpacer row1Spacer = new FSpacer(FSpacerType.Horizontal, false);
		_labelTouch = CreateLabelForSpacer(TextManager.GetInstance().GetText("ONBOARDER_TOUCH_1"), _highlightColor, row1Spacer);
		CreateLabelForSpacer(" " + TextManager.GetInstance().GetText("ONBOARDER_TOUCH_2"), Defines.HEADER_TEXT_COLOR, row1Spacer);
		_labelHold = CreateLabelForSpacer(" " + TextManager.GetInstance().GetText("ONBOARDER_TOUCH_3"), _highlightColor, row1Spacer);
		CreateLabelForSpacer(" " + TextManager.GetInstance().GetText("ONBOARDER_TOUCH_4"), Defines.HEADER_TEXT_COLOR, row1Spacer);
		row1Spacer.UpdatePositions();
		
		FSpacer row2Spacer = new FSpacer(FSpacerType.Horizontal, false);
		// Only Message_Swim highlights the release label statically; in Demo_Swim, Update animates
		// its colour instead.
		_labelRelease = CreateLabelForSpacer(TextManager.GetInstance().GetText("ONBOARDER_RELEASE_1"), (_onboarderType == OnBoarderTypes.Message_Swim)?_highlightColor: Defines.HEADER_TEXT_COLOR, row2Spacer);
		CreateLabelForSpacer(" " + TextManager.GetInstance().GetText("ONBOARDER_RELEASE_2"), Defines.HEADER_TEXT_COLOR, row2Spacer);
		row2Spacer.UpdatePositions();
		

		textSpacer.AddChild(row1Spacer);
		textSpacer.AddChild(row2Spacer);
		
		// The number of seconds between on/off flips for the timed message types.
		_touchTime = 0.9f;
	}
//----------------------------------------------------------------------------
	private void SetupFly(FSpacer textSpacer)
	{
		FSpacer row1Spacer = new FSpacer(FSpacerType.Horizontal, false);
		_labelTouch = CreateLabelForSpacer(TextManager.GetInstance().GetText("ONBOARDER_TOUCH"), _highlightColor, row1Spacer);
		row1Spacer.UpdatePositions();
		
		textSpacer.AddChild(row1Spacer);
		
		_touchTime = 0.9f;
	}
//----------------------------------------------------------------------------
	private void SetupFloat(FSpacer textSpacer)
	{
		FSpacer row1Spacer = new FSpacer(FSpacerType.Horizontal, false);
		_labelTouch = CreateLabelForSpacer(TextManager.GetInstance().GetText("ONBOARDER_TAP"), _highlightColor, row1Spacer);
		row1Spacer.UpdatePositions();
		
		textSpacer.AddChild(row1Spacer);
		
		_touchTime = 0.2f;
	}
//----------------------------------------------------------------------------
	private FLabelShadow CreateLabelForSpacer(string text, Color color, FSpacer spacer)
	{
		FLabelShadow label = new FLabelShadow("Font", text);
		label.textColor = color;
		
		// Halves the label's shadow offset in both axes.
		label.shadowOffsetX *= 0.5f;
		label.shadowOffsetY *= 0.5f;
		
		spacer.AddChild(label);
		
		return label;
	}
//----------------------------------------------------------------------------
	private void UpdateTouches()
	{
		// The rate of 0.5 per second gives each ring a two-second cycle.
		_handTouchesProgress += FishMain.time * 0.5f;
		
		if(_handTouchesProgress > 1)
		{
			_handTouchesProgress--;
		}

		float scale;
		float alpha;

		float progress;

		float progressOffset = (_touchProgress);

		for(int i = 0; i < _handTouches.Length; ++i)
		{
			// The rings are phased a third apart. For example, with a base of 0.8, ring 2 gets
			// 1.4666, which wraps to 0.4666. A single subtraction is enough because the value
			// never exceeds about 1.67.
			progress = _handTouchesProgress + i * 0.3333f;
			
			if(progress > 1)
			{
				progress--;
			}
			
			scale = NMMath.Lerp(0, 1, NMMath.EaseInSine(progress));
			
			// Alpha rises over the first half of the cycle and fades over the second, while scale
			// keeps growing.
			if(progress < 0.5f)
			{
				alpha = NMMath.EaseOutQuint(progress * 2);
			}
			else
			{
				alpha = 1 - NMMath.EaseInQuart((progress - 0.5f) * 2);
			}
			
			// Scaling by _touchProgress fades every ring out while the touch state is off.
			_handTouches[i].alpha = alpha * progressOffset;
			_handTouches[i].scale = scale;
		}
	}
//----------------------------------------------------------------------------
	public void Update()
	{
		if(_onboarderType == OnBoarderTypes.Message_Swim ||
		   _onboarderType == OnBoarderTypes.Message_Fly ||
		   _onboarderType == OnBoarderTypes.Message_Float)
		{
			_touchTimer -= FishMain.time;
			
			if(_touchTimer <= 0)
			{
				_touchOn = !_touchOn;
				_touchTimer = _touchTime;
				++onOffsDone;
			}
		}
		else
		{
			// Demo_Swim mirrors the player: the touch state turns off once the fry has been
			// touched for over 0.35 s and back on after 0.35 s without touch.
			if(_touchOn && fry.touchTime > 0.35f)
			{
				_touchOn = false;
				++onOffsDone;
			}
			if(!_touchOn && fry.noTouchTime > 0.35f)
			{
				_touchOn = true;
				++onOffsDone;
			}
		}
		
		
		// Eases toward 1 or 0 at a rate of five times the frame time, so a flip blends over
		// several frames instead of snapping.
		_touchProgress = NMMath.Merge(_touchProgress,  _touchOn? 1 : 0, FishMain.time * 5);
		
		UpdateTouches();
		
		// At progress 0 the hand sits 4 units left and 4 up from rest, and it returns to rest as
		// progress reaches 1.
		_hand.x = Mathf.Lerp(_handX - 4, _handX,  NMMath.EaseInOutCubic(_touchProgress));
		_hand.y = Mathf.Lerp(_handY + 4, _handY,  NMMath.EaseInOutCubic(_touchProgress));
		
		// The shadow reaches 0.2 alpha when the state is off and disappears when it is on.
		_handShadow.alpha = 0.2f - (_touchProgress * 0.2f);
		
		switch(_onboarderType)
		{
			case OnBoarderTypes.Demo_Swim:
				// In Demo_Swim, the touch and hold labels grow to 1.1 and take the highlight
				// colour while the state is on, and the release label does the reverse.
				_labelTouch.scale = Mathf.Lerp(1, 1.1f,  _touchProgress);
				_labelHold.scale = _labelTouch.scale;
				_labelRelease.scale = Mathf.Lerp(1.1f, 1,  _touchProgress);
				
				_labelTouch.textColor = Color.Lerp(Defines.HEADER_TEXT_COLOR, _highlightColor, _touchProgress);
				_labelHold.textColor = _labelTouch.textColor;
				_labelRelease.textColor = Color.Lerp(_highlightColor, Defines.HEADER_TEXT_COLOR, _touchProgress);
				break;
			default:
				break;
		}

		

	}
//----------------------------------------------------------------------------
	public OnBoarderTypes onboarderType
	{ 	
		get {
			return _onboarderType;
		}
	}
//----------------------------------------------------------------------------
}
