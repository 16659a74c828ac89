/*
 * Shows a shop power-up as a vertical stack of icon, name and an optional level bar over a sliced
 * background, with an invisible button covering the whole badge. A release of that button is
 * passed on as SignalRelease with the badge itself. When showLevel is set, UpdateLevel runs
 * through ListenForUpdate and swaps the bar picture whenever the item's ownCount changes. Destroy
 * unhooks both the button and the update listener.
 */
using UnityEngine;

// A power-up in the shop: its icon, name and level (the upgrades bought)
public class PowerUpBadge : FishSpacer
{
	public delegate void PowerUpBadgeEventHandler(PowerUpBadge badge);

	public event PowerUpBadgeEventHandler SignalRelease;

	private string _shopItemId;

	private FSliceSprite _background;
	private FLabel _label;
	private FSprite _levelBar;
	private FButton _button;

	/// <summary>
	/// Starting at -1 makes the first UpdateLevel always set the picture, since ownCount is never
	/// -1.
	/// </summary>
	private int _level = -1;

	public PowerUpBadge(string shopItemId, string element, string localizedName, bool showLevel) : base(FSpacerType.Vertical, false)
	{
		_shopItemId = shopItemId;

		_background = new FSliceSprite("Shop_Badge_Background", 0, 0, 8, 8, 8, 8);
		AddStaticChild(_background);

		AddChild(new FSprite(element));

		_label = new FLabel("Font_Small", localizedName);
		_label.color = Defines.TEXT_COLOR;
		AddChild(_label);

		// The level bar, one picture per level as the boost badges have: "Shop_Level_" + upgrades bought
		if (showLevel)
		{
			_levelBar = new FSprite("Shop_Level_0");
			AddChild(_levelBar);

			UpdateLevel();
			ListenForUpdate(UpdateLevel);
		}

		_button = new FButton("Empty");
		_button.SignalRelease += HandleButtonRelease;
		AddStaticChild(_button);

		// Setting width again after the children are added sizes the background and the tap area.
		width = _width;
	}

	public void Destroy()
	{
		_button.SignalRelease -= HandleButtonRelease;
		RemoveListenForUpdate();
	}

	public float GetLabelWidth()
	{
		return _label.textRect.width * _label.scale;
	}

	private void UpdateLevel()
	{
		int level = ShopData.instance.GetShopItem(_shopItemId).ownCount;

		// The sprite is swapped only when the owned count changes, not on every update.
		if (level != _level)
		{
			_level = level;
			_levelBar.SetElementByName("Shop_Level_" + _level);
		}
	}

	private void HandleButtonRelease(FButton button)
	{
		if (SignalRelease != null)
		{
			SignalRelease(this);
		}
	}

	public string shopItemId
	{
		get { return _shopItemId; }
	}

	// The background and the tap area follow the width
	public new float width
	{
		get { return _width; }
		set
		{
			_width = value;

			_background.width = _width;
			_background.height = _height;

			// The tap area is centered on the badge and matches its width and height.
			_button.hitRect = new Rect(-_width * 0.5f, -_height * 0.5f, _width, _height);
		}
	}
}
