/*
 * Shows one boost as a floating buoy, built from two groups. One rocking group holds the flag,
 * body and badge; an anchor group below it holds the price, free-count and level labels. SetType
 * looks the boost up and fills the visuals for its locked or unlocked state; until it finds a
 * boost, UpdateBuoy does nothing. Each Update places the buoy at its field position minus the
 * camera offset, applies the waterHeight and waterAngle set from outside, and eases the flag up or
 * down to match whether the boost is active in Settings.
 */
using UnityEngine;
using System;

public class BoostBuoy : FContainer
{
// props
	float _fieldX = 0;
	float _fieldY = 0;
	
	Boost _boost = null;
	
	FContainer _bouyContainer;
	FContainer _anchorContainer;
	
	FSprite _flag;
	FSprite _bouy;
	FSprite _badge;
	FSprite _bouy_anchor;
	FSprite _coin;
	
	FLabel _labelFreeAmount;
	FLabel _labelPrice;
	
	FLabel _labelLevel;
	FButton _button;
	
	NewMarker _new;
	
	float _bouyX = 0;
	float _bouyY = 0;
	float _wobble = 0;
	
	public float waterHeight = 0;
	public float waterAngle = 0;
	
	
	//flag
	public bool _on = false;
	/// <summary>
	/// Runs from 0, where the flag sits one flag height below its rest spot, to 1, at rest.
	/// </summary>
	public float _flagProgress = 0.0f;
	public float _flagY = 0;
	
	bool _blink = false;
	float _blinkProgress = 0.0f;
	
	public BoostBuoy()
	{
		AddChild(_bouyContainer = new FContainer());
		AddChild(_anchorContainer = new FContainer());
		
		_bouyContainer.AddChild(_flag = new FSprite("Boost_Bouy_Flag"));
		_bouyContainer.AddChild(_bouy = new FSprite("Boost_Bouy"));
		_bouyContainer.AddChild(_badge = new FSprite("Shop_Badge_Head_Start"));
		_anchorContainer.AddChild(_bouy_anchor = new FSprite("Boost_Bouy_Anchor"));
		
		_on = false;
		
		_flag.anchorY = 0.0f;
		_flag.y = _bouy.height*0.85f;
		
		// The rest height is stored so Update can lower the flag relative to it.
		_flagY = _flag.y;
		
		_badge.y = 27.0f;
		_badge.scale = 0.7f;
		
		_bouy.scale = 1.2f;
		
		_bouyX = 0.0f;
		_bouyY = 0.35f;
		_bouyContainer.y = _bouyY;
		
		
		_labelFreeAmount = new FLabel("Font_Small"," ");
		_labelFreeAmount.scale = 0.7f;
		_labelFreeAmount.color = Defines.HEADER_TEXT_COLOR;
		_anchorContainer.AddChild(_labelFreeAmount);
		
		_labelPrice = new FLabel("Font_Small"," ");
		_labelPrice.scale = 0.7f;
		_labelPrice.color = Defines.HEADER_TEXT_COLOR;
		_anchorContainer.AddChild(_labelPrice);
		
		_coin = new FSprite("Coin_0");
		_coin.scale = 0.5f;
		_anchorContainer.AddChild(_coin);
		
		_bouy.anchorY = 0.15f;
		
		_bouy_anchor.anchorY = 1.0f;
		
		_labelPrice.anchorX = 0.5f;
		_labelPrice.x = 0;
		_labelPrice.y = -_bouy_anchor.height*0.85f;
		
		_coin.y = -_bouy_anchor.height*0.65f;
		_labelFreeAmount.y = _coin.y;

		
		_labelLevel = new FLabel("Font","1");
		_labelLevel.scale = 0.6f;
		_labelLevel.color = Defines.TEXT_COLOR;
		_labelLevel.y = -_bouy_anchor.height*0.77f;
		
		_labelLevel.alpha = 0;
		_anchorContainer.AddChild(_labelLevel);
		
		_button = new FButton("Empty_Gui");
		_button.x = _badge.x;
		_button.y = _badge.y;
		// The invisible button's hit area is enlarged by 60% of the buoy width, so taps near the
		// badge count. Its data points back to this buoy for click handlers.
		_button.hitRect = _button.hitRect.CloneWithExpansion(_bouy.width*0.6f);
		_button.data = this;
		
		AddChild(_button);
	
	}
	
	public void SetType(string boostId)
	{
		_boost = Boosts.instance.GetBoost(boostId);
		
		if (_boost != null)
		{
			if(_boost.unlocked)
			{
				int power = _boost.power;
				// A negative power is clamped to 0, so the badge element suffix is never below
				// "_0".
				power = Math.Max(power,0);
				
				_badge.SetElementByName(boost.element+"_"+power);
				
				if(_boost.freeAvailableAmount > 0)
				{
					// Free counts above 99 are shown as 99.
					if(_boost.freeAvailableAmount > 99)
					{
						_labelFreeAmount.text = ""+99;
					}
					else
						_labelFreeAmount.text = ""+_boost.freeAvailableAmount;
					
					
					_labelPrice.text = TextManager.GetInstance().GetText("FREE");
					
					float sizeLimit = _bouy_anchor.width;
					
					// If the FREE text is wider than the anchor sprite, it is scaled down in
					// proportion from the base 0.7. For example, text 100 wide against a limit of
					// 80 gives a scale of 0.56.
					if(_labelPrice.textRect.width > sizeLimit)
					{
						_labelPrice.scale = sizeLimit / _labelPrice.textRect.width * 0.7f;
					}
				
					_coin.scale = 0;
					
					_blink = true;
				}
				else
				{
					_coin.scale = 0.5f;
					_coin.SetElementByName("Coin_0");
					_labelFreeAmount.text = " ";
				
					_labelPrice.text = _boost.price.ToString("#,##0");	
				}
			
				// The new marker shows only once, because the id is removed from the stats list
				// right after.
				if(Stats.instance.newBoost.Contains(_boost.boostId))
				{
					_new = new NewMarker();
					
					_new.x = _badge.x;
					_new.y = _badge.y + 3.0f;
					
					_bouyContainer.AddChild(_new);
					
					Stats.instance.newBoost.Remove(_boost.boostId);
				}
			}
			else
			{
				_badge.element = Futile.atlasManager.GetElementWithName("Boost_Badge_Empty");
				
				_coin.alpha = 0.0f;
				
				// Shows the unlock level one-based, taken from the first entry of unlocksAtLevel.
				_labelLevel.text = ""+(_boost.unlocksAtLevel[0] + 1);
				_labelLevel.alpha = 0.25f;
					
			}
		}
		
		
		_wobble = NMRandom.Float(360.0f);
	}
	
	public void UpdateBuoy()
	{
		if(_boost == null)
			return;
		
		if(Settings.instance.activeBoosts.Contains(_boost.boostId) && !_on)
		{
			_on = true;
		}
		
		if(!Settings.instance.activeBoosts.Contains(_boost.boostId) && _on)
		{
			_on = false;
		}
	}
	
	public void Update(float offsetX, float offsetY)
	{
		_wobble += FishMain.time*3.0f;
		
		x = _fieldX - offsetX;
		y = _fieldY - offsetY;
		
		_bouyContainer.rotation = waterAngle;
		_bouyContainer.x = _bouyX;
		_bouyContainer.y = waterHeight;
		
		_anchorContainer.x = _bouyContainer.x;
		_anchorContainer.y = _bouyContainer.y + 10.0f;
		
		// The anchor swings about plus or minus 2 degrees, following the cosine of the wobble
		// phase.
		_anchorContainer.rotation = Mathf.Cos(_wobble) * 2.0f;
		
		if(_on)
			_flagProgress = NMMath.Merge(_flagProgress,1.0f,2.0f*FishMain.time);
		else
			_flagProgress = NMMath.Merge(_flagProgress,0.0f,2.0f*FishMain.time);
		
		_flag.y = NMMath.Lerp_ease(_flagY - _flag.height,_flagY,_flagProgress,EaseMethods.easeMethodInOutBack);
		
		if(_blink)
		{
			_blinkProgress += FishMain.time*5.0f;
			// The sine is scaled by 1.2, and Color.Lerp clamps its factor. The colour therefore
			// rests on red briefly at each peak and stays the header colour for the negative half
			// of the cycle.
			_labelPrice.color = Color.Lerp(Defines.HEADER_TEXT_COLOR,Color.red,Mathf.Sin(_blinkProgress)*1.2f);
			_labelFreeAmount.color = _labelPrice.color;
		}
		
		if(_new != null)
		{
			_new.Update(FishMain.time);
		}
		
		
		// Polled every frame, so the flag follows changes to the active boost list.
		UpdateBuoy();
	}

// get set
	
	public float fieldX
	{
		get {return _fieldX;}
		
		set{_fieldX = value;}
	}
	
	public float fieldY
	{
		get {return _fieldY;}
		set{_fieldY = value;}
	}
	
	public float width
	{
		get {return _bouy.width;}
	}
	
	public Boost boost
	{
		get {return _boost;}
	}
	
	public FButton button
	{
		get {return _button;}
	}
}
