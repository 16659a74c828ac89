/*
 * Slides a banner with one slot per daily bottle down from above the screen, holds it, then slides
 * it back up before removing itself and raising Closed. Collected bottles fly from their pickup
 * point into their slot. The banner stays open until every flying bottle has landed, even past its
 * duration. All timing runs in an update listener on FishMain.time.
 */
using System.Collections.Generic;
using UnityEngine;

// The daily challenge's in-game banner: a slot for each of the day's bottles
public class DailyChallengeMessage : FContainer
{
	public delegate void DailyChallengeMessageEventHandler();
	public event DailyChallengeMessageEventHandler Closed;

	private const float SLIDE_TIME = 0.3f;
	private const float FLY_SPEED = 1.25f;
	private const float HEIGHT = 70;

	private DailyChallengeMessageState _state = DailyChallengeMessageState.Idle;
	private float _time;
	private float _duration;

	private FContainer _panel;
	private FSprite[] _slots;
	private List<Bottle> _bottles = new List<Bottle>();
	private List<float> _bottleProgress = new List<float>();

	public DailyChallengeMessage()
	{
		_panel = new FContainer();
		// The panel starts fully above the top edge, and HandleUpdate lerps it down.
		_panel.y = Futile.screen.halfHeight + HEIGHT;
		AddChild(_panel);

		_panel.AddChild(new FSliceSprite("Daily_Challenge_Background", 240, HEIGHT, 16, 16, 16, 16));

		FLabel header = new FLabel("Font_Small", TextManager.GetInstance().GetText("DAILY_CHALLENGE_HEADER"));
		header.color = Defines.HEADER_TEXT_COLOR;
		header.y = HEIGHT * 0.5f - 12;
		_panel.AddChild(header);

		_slots = new FSprite[DailyChallenge.NR_OF_BOTTLES];
		for (int i = 0; i < _slots.Length; i++)
		{
			_slots[i] = new FSprite("Bottle");
			_slots[i].scale = 0.5f;
			// The slots are centred on 0, so with three bottles they sit at -50, 0 and 50.
			_slots[i].x = (i - (_slots.Length - 1) * 0.5f) * 50;
			_slots[i].y = -10;
			_slots[i].alpha = DailyChallenge.instance.bottlesFound[i] ? 1 : 0.25f;
			_panel.AddChild(_slots[i]);
		}

		ListenForUpdate(HandleUpdate);
	}

	public void Show(float delay, float duration)
	{
		_state = DailyChallengeMessageState.Opening;
		// A negative start makes Opening wait out the delay, because progress clamps to 0 until
		// _time passes zero.
		_time = -delay;
		_duration = duration;
	}

	// A bottle flies from where it was picked up (screen position, the field's scale and the bottle's rotation),
	// drifting with the velocity at first, into slot idx
	public void CollectBottle(int idx, float screenX, float screenY, float scale, float rotation, Vector2 velocity)
	{
		Bottle bottle = new Bottle(idx);
		Vector2 position = GlobalToLocal(new Vector2(screenX, screenY));
		bottle.fieldX = position.x;
		bottle.fieldY = position.y;
		bottle.waterHeight = -bottle.bottleContainerOffsetY;
		bottle.velocity = velocity;
		bottle.scaleStart = scale;
		// The bottle ends at the slot's scale of 0.5 and upright.
		bottle.scaleDest = _slots[idx].scale;
		bottle.rotationStart = rotation;
		bottle.rotationDest = 0;
		bottle.scale = scale;
		bottle.rotation = rotation;
		// This call places the bottle at once, before it is first drawn.
		bottle.Update(0, 0);
		AddChild(bottle);

		_bottles.Add(bottle);
		// _bottleProgress stays index-aligned with _bottles.
		_bottleProgress.Add(0);
	}

	private void HandleUpdate()
	{
		float time = FishMain.time;
		_time += time;

		UpdateBottles(time);

		float progress = 1;
		switch (_state)
		{
		case DailyChallengeMessageState.Opening:
			progress = Mathf.Clamp01(_time / SLIDE_TIME);
			if (_time >= SLIDE_TIME)
			{
				_state = DailyChallengeMessageState.Open;
				_time = 0;
			}
			break;
		case DailyChallengeMessageState.Open:
			// Closing waits for any flying bottles, so none is cut off mid-flight.
			if (_time >= _duration && _bottles.Count == 0)
			{
				_state = DailyChallengeMessageState.Closing;
				_time = 0;
			}
			break;
		case DailyChallengeMessageState.Closing:
			progress = 1 - Mathf.Clamp01(_time / SLIDE_TIME);
			break;
		default:
			progress = 0;
			break;
		}
		// EaseOutBack overshoots slightly. When open, the panel's centre rests HEIGHT/2 plus
		// GUI_SPACING below the top edge.
		_panel.y = Mathf.Lerp(Futile.screen.halfHeight + HEIGHT, Futile.screen.halfHeight - HEIGHT * 0.5f - Defines.GUI_SPACING, NMMath.EaseOutBack(progress));

		if (_state == DailyChallengeMessageState.Closing && _time >= SLIDE_TIME)
		{
			RemoveListenForUpdate();
			RemoveFromContainer();
			if (Closed != null) Closed();
		}
	}

	// As a collected coin does: drift with the velocity, then ease into the slot; the slot fills as it lands
	private void UpdateBottles(float time)
	{
		// The loop runs backwards so RemoveAt doesn't skip the next bottle.
		for (int i = _bottles.Count - 1; i >= 0; i--)
		{
			Bottle bottle = _bottles[i];
			// A FLY_SPEED of 1.25 makes each flight last 0.8 s.
			_bottleProgress[i] += FLY_SPEED * time;
			float factor = NMMath.EaseInCubic(Mathf.Clamp01(_bottleProgress[i]));

			FSprite slot = _slots[bottle.idx];
			// The destination is recomputed each frame because the panel may still be sliding.
			bottle.destX = _panel.x + slot.x;
			bottle.destY = _panel.y + slot.y;

			// EaseInCubic keeps the factor small at first, so the bottle mostly drifts. After 0.4
			// s the progress is 0.5 and the factor is 0.125, and at 1 the bottle is exactly on the
			// slot.
			bottle.fieldX = Mathf.Lerp(bottle.fieldX - bottle.velocity.x * time, bottle.destX, factor);
			bottle.fieldY = Mathf.Lerp(bottle.fieldY - bottle.velocity.y * time, bottle.destY, factor);
			bottle.scale = Mathf.Lerp(bottle.scaleStart, bottle.scaleDest, factor);
			bottle.rotation = Mathf.Lerp(bottle.rotationStart, bottle.rotationDest, factor);
			bottle.Update(0, 0);

			if (_bottleProgress[i] >= 1)
			{
				slot.alpha = 1;
				bottle.RemoveFromContainer();
				_bottles.RemoveAt(i);
				_bottleProgress.RemoveAt(i);
			}
		}
	}

	public DailyChallengeMessageState state
	{
		get { return _state; }
	}
}
