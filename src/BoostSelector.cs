/*
 * Builds a panel with a title, a row of three boost slots, and either a selection prompt or a
 * comma-separated summary of the chosen boosts, over a sliced background whose height eases toward
 * a target each frame. UpdateSlots syncs the slots with the active boost ids in Settings: it
 * clears slots whose boost is no longer active, then places unplaced active boosts into the empty
 * slots in order. It finishes with UpdateText, which rebuilds the summary, lays the panel out
 * again and sets the new target height. Slots hold a back reference only while the panel is on
 * stage, so tapping a slot can call UpdateSlots. Pricing and payment read the same slots, and a
 * boost with free uses left costs no coins and uses up one free use instead.
 */
using UnityEngine;
using System.Linq;
using System;

public class BoostSelector : FContainer
{
	private const int MAX_SELECTED_BOOSTS = 3;
	private const int WIDTH = 300;

	private FSliceSprite _background;

	private FSpacer _overallSpacer;
	private FSpacer _boostsSpacer;

	private FSpacer _textSelect;
	private FLabelWrap _textSelectedShadow;
	private FLabelWrap _textSelected;

	private float _heightDest;

	/// <summary>
	/// The constructor fills every entry, so later loops over the slots never meet a null slot.
	/// </summary>
	private BoostSlot[] _slots = new BoostSlot[MAX_SELECTED_BOOSTS];

	public BoostSelector ()
	{
		UnityEngine.Color commentTextColor = NMMath.GetColorFromHex(0xF37147);

		//Overall background
		_background = new FSliceSprite ("Challenge_Background", WIDTH, 100, 30, 30, 30, 30);

		//Title
		FSpacer titleSpacer = new FSpacer (FSpacerType.Horizontal, false);

		TextManager textManager = TextManager.GetInstance ();

		CreateLabelForSpacer ("Font", textManager.GetText("BOOSTS"), Defines.HEADER_TEXT_COLOR, titleSpacer);

		titleSpacer.UpdatePositions ();

		//Selection texts
		_textSelect = new FSpacer (FSpacerType.Horizontal, false);
		
		CreateLabelForSpacer ("Font_Small", textManager.GetText("SELECT_BOOST_TEXT_1"), Defines.HEADER_TEXT_COLOR, _textSelect);
		CreateLabelForSpacer ("Font_Small", " " + textManager.GetText("SELECT_BOOST_TEXT_2"), commentTextColor, _textSelect);
		CreateLabelForSpacer ("Font_Small", " " + textManager.GetText("SELECT_BOOST_TEXT_3"), Defines.HEADER_TEXT_COLOR, _textSelect);

		_textSelect.UpdatePositions ();

		//Selected texts
		_textSelected = new FLabelWrap ("Font_Small", "TEMP", WIDTH);
		_textSelected.color = Defines.HEADER_TEXT_COLOR;

		_textSelectedShadow = new FLabelWrap ("Font_Small", "TEMP", WIDTH);
		_textSelectedShadow.color = Color.black;
		_textSelectedShadow.alpha = 0.5f;

		//Boost spacer
		_boostsSpacer = new FSpacer (FSpacerType.Horizontal, false);
		_boostsSpacer.autoUpdate = false;
		_boostsSpacer.spacing = Defines.GUI_SPACING * 2;

		for (int i = 0; i < MAX_SELECTED_BOOSTS; i++) {
			_slots[i] = new BoostSlot();
			_boostsSpacer.AddChild(_slots[i]);
		}

		_boostsSpacer.UpdatePositions();

		//Overall spacer
		_overallSpacer = new FSpacer (FSpacerType.Vertical, false);

		_overallSpacer.spacing = Defines.GUI_SPACING;

		_overallSpacer.marginTop = Defines.GUI_SPACING * 1;
		_overallSpacer.marginBottom = Defines.GUI_SPACING * 1;
		_overallSpacer.marginLeft = Defines.GUI_SPACING * 4;
		_overallSpacer.marginRight = Defines.GUI_SPACING * 3;

		_overallSpacer.autoUpdate = false;

		_overallSpacer.AddStaticChild(_background);

		_overallSpacer.AddChild(titleSpacer);

		_overallSpacer.AddChild (_boostsSpacer);

		_overallSpacer.AddStaticChild(_textSelectedShadow);
		_overallSpacer.AddChild (_textSelected);

		// After this first layout, the prompt is placed exactly on the summary label and added as
		// a static child so the vertical spacer does not stack it; UpdateText then shows one of
		// the two overlapping texts.
		_overallSpacer.UpdatePositions();

		_textSelect.x = _textSelected.x;
		_textSelect.y = _textSelected.y;

		_overallSpacer.AddStaticChild(_textSelect);

		// Have to do this after updating the spacer, otherwise the height will be off
		_background.width = WIDTH + Defines.GUI_SPACING * 2;
		_background.height = _overallSpacer.height;

		// The target starts at the current height, so Update has nothing to animate until
		// UpdateText changes it.
		_heightDest = _background.height;

		_background.MoveToBack ();

		AddChild (_overallSpacer);

		UpdateSlots();

		ListenForUpdate (Update);
	}

	public override void HandleAddedToStage ()
	{
		for (int i = 0; i < MAX_SELECTED_BOOSTS; i++) {
			// The back reference is set only while on stage and cleared on removal, so a slot
			// tapped off stage does not call back into this panel.
			_slots[i].boostSelector = this;
		}
		
		base.HandleAddedToStage ();
	}

	public override void HandleRemovedFromStage ()
	{
		for (int i = 0; i < MAX_SELECTED_BOOSTS; i++) {
			_slots[i].boostSelector = null;
		}

		base.HandleRemovedFromStage ();
	}

	private FLabelShadow CreateLabelForSpacer(string font, string text, Color color, FSpacer spacer)
	{
		FLabelShadow label = new FLabelShadow(font, text);
		label.textColor = color;
		// This halves the label's default shadow offset to suit the smaller fonts.
		label.shadowOffsetX *= 0.5f;
		label.shadowOffsetY *= 0.5f;
		
		spacer.AddChild(label);

		return label;
	}

	private BoostSlot FindFirstEmptySlot()
	{
		for (int i = 0; i < _slots.Length; i++) {
			if (_slots[i].boost == null)
				return _slots[i];
		}

		return null;
	}

	private bool IsBoostActiveInSlots(Boost boost)
	{
		for (int i = 0; i < _slots.Length; i++) {
			// Matching is by boostId rather than by reference, so a different Boost instance with
			// the same id still counts as placed.
			if (_slots[i].boost != null && _slots[i].boost.boostId == boost.boostId) {
				return true;
			}
		}

		return false;
	}

	public void UpdateText()
	{
		_textSelected.alpha = 0;

		// "." marks that no description has been added yet: the first description replaces it and
		// later ones are appended after ", ", so descriptions A and B give "A, B".
		string text = ".";

		for (int i = 0; i < _slots.Length; i++) {

			if ( _slots[i].boost != null) {

				int power = _slots[i].boost.power;

				if (text != ".")
				{
					// The boost's power is used as an index into descriptions, so it must be
					// within that array's range.
					text = text + ", " + TextManager.GetInstance().GetText( _slots[i].boost.descriptions[power] );
				} else {
					text = TextManager.GetInstance().GetText( _slots[i].boost.descriptions[power] );
				}
			}
		}

		_textSelected.text = text;

		// With nothing selected, the prompt sits at x 0; otherwise it is pushed to x 10000, off
		// the visible area, instead of being removed from the spacer.
		if (text == ".") {
			_textSelected.alpha = 0;
			_textSelect.x = 0;
		} else {
			_textSelected.alpha = 1;
			_textSelect.x = 10000;
		}

		// The shadow copies the label's text and position, offset by half a unit on each axis, at
		// half the label's alpha.
		_textSelectedShadow.x = _textSelected.x + 0.5f;
		_textSelectedShadow.y = _textSelected.y - 0.5f;
		_textSelectedShadow.text = _textSelected.text;
		_textSelectedShadow.alpha = _textSelected.alpha * 0.5f;

		_overallSpacer.UpdatePositions();

		_background.width = WIDTH + Defines.GUI_SPACING * 2;

		// Only the target is set here; Update eases the background toward it.
		_heightDest = _overallSpacer.height;
	}

	//Tries to fit the selected boosts in the slots (as many as possible)
	public void UpdateSlots()
	{
		//Clear the slots without active boosts
		for (int i = 0; i < _slots.Length; i++) {
			BoostSlot slot = _slots[i];
			
			// First pass: drop any slot boost whose id is no longer in the active list.
			if (slot.boost != null && !Settings.instance.activeBoosts.Contains(slot.boost.boostId)) {
				slot.boost = null;
			}
		}

		// Second pass, in activeBoosts order: ids that GetBoost returns null for are skipped, and
		// once all three slots are full any further active boosts are left out without notice.
		for (int i = 0; i < Settings.instance.activeBoosts.Count; i++) {
			Boost boost = Boosts.instance.GetBoost(Settings.instance.activeBoosts[i]);

			if (boost != null && !IsBoostActiveInSlots(boost))
			{
				BoostSlot emptySlot = FindFirstEmptySlot();

				if (emptySlot != null) {
					emptySlot.boost = boost;
				}
			}
		}

		UpdateText();
	}

	public int CalcTotalPriceOfSelectedBoosts()
	{
		// Check are there any available free boosts

		int totalPrice = 0;

		for (int i = 0; i < _slots.Length; i++) {
			BoostSlot slot = _slots[i];
			
			if (slot.boost != null)
			{
				Boost boost = slot.boost;

				// A boost with free uses left adds nothing; for example, prices 50 and 30 where
				// the second has one free use give a total of 50.
				if (boost.freeAvailableAmount <= 0)
					totalPrice += boost.price;
			}
		}

		return totalPrice;
	}

	public void PayForSelectedBoosts()
	{
		for (int i = 0; i < _slots.Length; i++) {
			BoostSlot slot = _slots[i];
			
			if (slot.boost != null)
			{
				Boost boost = slot.boost;

				// A free use is consumed and Boosts saved; otherwise the price moves from the coin
				// balance to the spent total, and Stats is saved after each paid boost.
				if (boost.freeAvailableAmount > 0)
				{
					boost.freeAvailableAmount--;
					Boosts.instance.Save();
				} else {
					Stats.instance.coinsBalance -= (uint)boost.price;
					Stats.instance.coinsSpend += (uint)boost.price;
					Stats.instance.Save();
				}
			}
		}
	}

	public void Update ()
	{
		// Each frame, the height is blended toward _heightDest with a factor scaled by frame time,
		// so layout changes animate rather than snap.
		_background.height = NMMath.Merge (_background.height, _heightDest, 100.0f * FishMain.time);
	}
}
