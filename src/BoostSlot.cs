/*
 * A vertical spacer slot with an empty frame sprite, an invisible button with an enlarged hit
 * area, and an optional badge for its assigned boost. Setting boost fades out any old badge, and
 * for a non-null boost fades in a new one named from the element and the power clamped at zero.
 * Tapping a filled slot removes that boost id from the Settings active list, clears the slot and
 * asks the owning selector to refill the slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BoostSlot: FSpacer
{
	private Boost _boost;

	private FSprite _empty;
	private FSprite _badge;

	private FButton _button;

	public BoostSelector boostSelector;

	public BoostSlot () : base (FSpacerType.Vertical, false)
	{
		_empty = new FSprite ("Boost_Slot");
		AddChild(_empty);

		//Make sure we do have a hit area, in these cases the sprite may not be actual sprite size
		_button = new FButton ("Empty");
		_button.hitRect = _button.hitRect.CloneWithExpansion (_empty.width * 0.6f);
		AddStaticChild(_button);

		UpdatePositions ();
	}

	public override void HandleAddedToStage ()
	{
		// The handler is attached only while on stage and detached on removal, so the pair stays
		// balanced.
		_button.SignalRelease += HandleButtonRelease;
		base.HandleAddedToStage ();
	}

	public override void HandleRemovedFromStage ()
	{
		_button.SignalRelease -= HandleButtonRelease;
		base.HandleRemovedFromStage ();
	}

	private void RemoveBadge ()
	{
		if (_badge != null) {
			Go.to (_badge, 0.3f, new TweenConfig ()
			       .floatProp("alpha", 0)
			       .floatProp("scale", 0.5f)
			       .setEaseType(EaseType.BackIn)
			       .removeWhenComplete());
			
			// The reference is dropped at once while the tween's removeWhenComplete takes the old
			// sprite away after its fade, so a new badge can appear while the old one fades.
			_badge = null;
		}
	}

	public void HandleButtonRelease (FButton button)
	{
		if (_boost != null) {
			if (Settings.instance.activeBoosts.Contains(_boost.boostId)) {
				SoundPlayer.instance.PlaySound ("Button", 1.3f, 1f);

				Settings.instance.activeBoosts.Remove(_boost.boostId);
			}

			// The slot is cleared even if the id was already missing from the active list.
			boost = null;

			if (boostSelector != null) {
				boostSelector.UpdateSlots();
			}
		}
	}

	public Boost boost 
	{
		get
		{
			return _boost;
		}
		set
		{
			if (value == null) {
				RemoveBadge();
				_boost = value;
			} else {
				RemoveBadge();
				
				_boost = value;
				
				int power = _boost.power;
				
				// A negative power is clamped, so power -1 gives a sprite name ending in "_0".
				power = Mathf.Max(power, 0);
				
				_badge = new FSprite(boost.element + "_" + power);
				AddStaticChild(_badge);

				_badge.alpha = 0;
				_badge.scale = 0.5f;

				Go.to (_badge, 0.3f, new TweenConfig ()
				       .floatProp("alpha", 1)
				       .floatProp("scale", 1)
				       .setEaseType(EaseType.BackOut));
			}
		}
	}
}
