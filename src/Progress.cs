/*
 * Draws the distance bar of the game screen. The fish sits at the center and markers are placed by
 * their field distance from it. Progress.Update stores the fish's position, keeps any shark marker
 * at the shark's x, and sends markers that fall behind aheadX to the center. There each marker
 * shows its text, fades, and is removed. ProgressMarker runs that sequence as a small state
 * machine, with Progress supplying the bar position for each frame.
 */
using UnityEngine;
using System.Collections.Generic;

// The distance bar at the bottom of the game screen, the fish in its middle
public class Progress : FContainer
{
	private FSprite _bar;
	private FSprite _fry;
	private float _halfWidth;
	private float _fryX;
	private List<ProgressMarker> _markers = new List<ProgressMarker>();

	public Progress()
	{
		// Half the bar's length, leaving four GUI spacings at each side of the screen.
		_halfWidth = Futile.screen.halfWidth - Defines.GUI_SPACING * 4;

		_bar = new FSprite("Progress_Bar");
		_bar.width = _halfWidth * 2;
		AddChild(_bar);

		_fry = new FSprite("Progress_Fry");
		AddChild(_fry);
	}

	public void AddMarker(ProgressMarkerTypes type, float fieldX, string text, string playerId)
	{
		ProgressMarker marker = new ProgressMarker(type, fieldX, text);
		marker.x = BarX(fieldX);
		AddChild(marker);
		_markers.Add(marker);

		// Keeps the fish drawn over every marker added after it.
		_fry.MoveToFront();
	}

	public bool HasMarkerOfType(ProgressMarkerTypes type)
	{
		return _markers.Exists(marker => marker.type == type);
	}

	public void Update(float fryX, float sharkX, float aheadX)
	{
		// _fryX must be set before BarX is used below, since BarX measures from it.
		_fryX = fryX;

		// Walking backwards allows faded markers to be removed in the same pass.
		for(int i = _markers.Count - 1; i >= 0; i--)
		{
			ProgressMarker marker = _markers[i];
			if(marker.type == ProgressMarkerTypes.Shark)
			{
				marker.fieldX = sharkX;
			}
			else if(marker.state == ProgressMarkerStates.Normal && marker.fieldX <= aheadX)
			{
				marker.state = ProgressMarkerStates.MoveToCenter;
			}

			marker.Update(FishMain.time, BarX(marker.fieldX));

			if(marker.state == ProgressMarkerStates.Disappearing && marker.alpha <= 0)
			{
				marker.RemoveFromContainer();
				_markers.RemoveAt(i);
			}
		}
	}

	private float BarX(float fieldX)
	{
		// A field distance of one SECTION_SIZE ahead reaches the right end; half of that gives 0.5
		// × _halfWidth, and anything farther is held at the ends.
		return Mathf.Clamp((fieldX - _fryX) / Defines.SECTION_SIZE, -1, 1) * _halfWidth;
	}
}

// A marker on the Progress bar: an icon, and a text shown once the fish reaches it
public class ProgressMarker : FContainer
{
	private const float MOVE_SPEED = 200;
	private const float SHOW_TIME = 1.5f;

	private ProgressMarkerTypes _type;
	private ProgressMarkerStates _state = ProgressMarkerStates.Normal;
	private float _fieldX;
	private float _stateTime;

	private FSprite _icon;
	private FLabel _label;

	public ProgressMarker(ProgressMarkerTypes type, float fieldX, string text)
	{
		_type = type;
		_fieldX = fieldX;

		// The icon element is named after the type, as "Progress_Marker_" followed by the enum
		// name.
		_icon = new FSprite("Progress_Marker_" + type);
		AddChild(_icon);

		_label = new FLabel("Font_Small", text);
		_label.color = Defines.HEADER_TEXT_COLOR;
		_label.anchorY = 0;
		_label.y = _icon.height * 0.5f;
		_label.isVisible = false;
		AddChild(_label);
	}

	public void Update(float time, float barX)
	{
		switch(_state)
		{
		case ProgressMarkerStates.Normal:
			// Only in Normal does the marker follow the bar; later states ignore barX.
			x = barX;
			break;
		case ProgressMarkerStates.MoveToCenter:
			// The marker steps toward the center using NMMath.Merge with MOVE_SPEED × time; the
			// text shows only once x equals 0 exactly.
			x = NMMath.Merge(x, 0, MOVE_SPEED * time);
			if(x == 0)
			{
				_state = ProgressMarkerStates.Show;
				_stateTime = 0;
				_label.isVisible = true;
			}
			break;
		case ProgressMarkerStates.Show:
			_stateTime += time;
			// The label grows in with EaseOutBack over the first quarter second.
			_label.scale = NMMath.EaseOutBack(Mathf.Clamp01(_stateTime * 4));
			if(_stateTime >= SHOW_TIME)
			{
				_state = ProgressMarkerStates.Disappearing;
			}
			break;
		case ProgressMarkerStates.Disappearing:
			// Alpha falls by 2 per second, so from full it reaches 0 in about half a second and
			// Progress then removes the marker.
			alpha -= time * 2;
			break;
		}
	}

	public ProgressMarkerTypes type
	{
		get { return _type; }
	}

	public ProgressMarkerStates state
	{
		get { return _state; }
		set { _state = value; }
	}

	public float fieldX
	{
		get { return _fieldX; }
		set { _fieldX = value; }
	}
}
