/*
 * Builds a shop page for dressing the fish, with three stacked carousels for themes, held items
 * and hats, each flanked by previous and next buttons. Carousel events drive it. When a slide
 * starts, that row's preview sprite shrinks, and when the slide settles the preview is swapped and
 * CheckSelections runs. CheckSelections saves owned picks to Settings and shows the buy button if
 * anything chosen is unowned. The buy button opens an outfit dialog when the coin balance covers
 * the unowned total, or the bank dialog otherwise. Listeners are removed while that dialog is open
 * and restored after it closes, followed by a fresh check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SubPageShopPowerFish : SubPageShop
{
	private Carousel _fishCarousel;
	private Carousel _itemCarousel;
	private Carousel _hatsCarousel;
	
	/// <summary>
	/// Preview sprite for the selected item. Update sets its scale every frame from
	/// _fishItemProgress, which moves toward _fishItemProgressDest: 0 hides the preview and 1 shows
	/// it.
	/// </summary>
	private FSprite _fishItem;
	private float _fishItemProgress;
	private float _fishItemProgressDest;
	
	/// <summary>
	/// Hat preview, animated the same way as the item preview through its own progress pair.
	/// </summary>
	private FSprite _fishHat;
	private float _fishHatProgress;
	private float _fishHatProgressDest;
	
	private FButton _prevFish;
	private FButton _nextFish;
	
	private FButton _prevItem;
	private FButton _nextItem;
	
	private FButton _prevHat;
	private FButton _nextHat;
	
	/// <summary>
	/// Scaled between 0 and 1 by tweens in CheckSelections, so it is visible only while some
	/// selection still needs paying for.
	/// </summary>
	private FButton _buttonBuy;
	
	
	//---------------------------------------------------------------------------
	public SubPageShopPowerFish() : base(360) 
	{
		_type = SubPageShopTypes.Fish;

		// The spacer stacks the three bars vertically. Their y values are read only after
		// UpdatePositions, so every row placed below must come after that call.
		FSpacer spacer = new FSpacer(FSpacerType.Vertical, false);

		FSprite background1 = new FSprite("Shop_Bar");
		FSprite background2 = new FSprite("Shop_Bar");
		FSprite background3 = new FSprite("Shop_Bar");
		background1.alpha = 0.1f;
		background2.alpha = 0.00f;
		background3.alpha = 0.1f;

		spacer.AddChild(background1);
		spacer.AddChild(background2);
		spacer.AddChild(background3);

		spacer.UpdatePositions();

		AddChild(spacer);

		FSprite itemBackground = new FSprite("Background_Item");

		itemBackground.y = background1.y;
		AddChild(itemBackground);

		//--------
		int spacing = 45;

		// Stays 0 when no theme matches the name stored in Settings. If several matched, the last
		// one would win.
		int selectedIndex = 0;
		List<CarouselElement> list = new List<CarouselElement>();

		// Carousel positions follow theme indices one to one; CheckSelections relies on this when
		// it maps position i back with GetTheme(i).
		for (int i = 0; i < FishThemes.instance.Count; i++)
		{
			FishTheme theme = FishThemes.instance.GetTheme(i);

			bool owned = ShopData.instance.ownsFishItem(theme.name);

			FishCarouselElement element = new FishCarouselElement(theme.shopElement, theme.price, owned);

			list.Add(element);

			if (theme.name.Equals(Settings.instance.fishTheme))
				selectedIndex = i;
		}

		_fishCarousel = new Carousel(list, selectedIndex, spacing);
		_fishCarousel.x = 0;
		_fishCarousel.y = background1.y;

		AddChild(_fishCarousel);

		_prevFish = new FButton("Button_Previous");
		
		_prevFish.x = -140;
		_prevFish.y = background1.y;
		AddChild(_prevFish);
		
		_nextFish = new FButton("Button_Next");
		
		_nextFish.x = 140;
		_nextFish.y = background1.y;
		AddChild(_nextFish);

		//--------
		selectedIndex = 0;
		// A fresh list is created so the fish carousel keeps its own list of elements.
		list = new List<CarouselElement>();

		for (int i = 0; i < FishItems.instance.Count; i++)
		{
			FishItem item = FishItems.instance.GetItem(i);

			bool owned = ShopData.instance.ownsFishItem(item.name);

			FishCarouselElement element = new FishCarouselElement(item.shopElement, item.price, owned);
			
			list.Add(element);

			if (item.name.Equals(Settings.instance.fishItem))
				selectedIndex = i;
		}

		_itemCarousel = new Carousel(list, selectedIndex, spacing);
		_itemCarousel.x = 0;
		_itemCarousel.y = background2.y;

		AddChild(_itemCarousel);
		
		_prevItem = new FButton("Button_Previous");
		
		_prevItem.x = -140;
		_prevItem.y = background2.y;
		AddChild(_prevItem);
		
		_nextItem = new FButton("Button_Next");
		
		_nextItem.x = 140;
		_nextItem.y = background2.y;
		AddChild(_nextItem);

		//--------
		selectedIndex = 0;
		list = new List<CarouselElement>();

		for (int i = 0; i < FishHats.instance.Count; i++)
		{
			FishHat hat = FishHats.instance.GetHat(i);

			bool owned = ShopData.instance.ownsFishItem(hat.name);

			FishCarouselElement element = new FishCarouselElement(hat.shopElement, hat.price, owned);
			
			list.Add(element);

			if (hat.name.Equals(Settings.instance.fishHat))
				selectedIndex = i;
		}

		_hatsCarousel = new Carousel(list, selectedIndex, spacing);
		_hatsCarousel.x = 0;
		_hatsCarousel.y = background3.y;

		AddChild(_hatsCarousel);
		
		_prevHat = new FButton("Button_Previous");
		
		_prevHat.x = -140;
		_prevHat.y = background3.y;
		AddChild(_prevHat);
		
		_nextHat = new FButton("Button_Next");
		
		_nextHat.x = 140;
		_nextHat.y = background3.y;
		AddChild(_nextHat);

		//--------
		//FishItem
		_fishItem = new FSprite("Shop_Empty");
		// The item and hat previews both sit on the top bar at background1.y, overlaid on the fish
		// theme carousel.
		_fishItem.x = 1;
		_fishItem.y = background1.y;

		_fishItemProgress = 0;
		_fishItemProgressDest = 0;
	
		AddChild(_fishItem);
		
		//-------------
		//FishHat		
		_fishHat = new FSprite("Shop_Empty");
		_fishHat.x = 1;
		_fishHat.y = background1.y;
		_fishHat.scale = 0;

		_fishHatProgress = 0;
		_fishHatProgressDest = 0;
		
		AddChild(_fishHat);
		
		_buttonBuy = Effects.CreateBigButton("Button_Blue", TextManager.GetInstance().GetText("STORE_PURCHASE"));
		// Placed on the lower edge of the page background that the base class provides.
		_buttonBuy.y = -_background.height * 0.5f;
		_buttonBuy.scale = 0;

		AddChild(_buttonBuy);

		//---------------------------------------------------------------------------
		UpdateFishItem();
		UpdateFishHat();

		// Subscribing last means no handler can fire while the page is still being built.
		StartListening();
	}
	
	//---------------------------------------------------------------------------
	public override void Destroy()
	{
		// Must run before the carousels are destroyed and nulled, because StopListening
		// dereferences them.
		StopListening();

		_fishCarousel.Destroy();
		_fishCarousel = null;
		
		_itemCarousel.Destroy();
		_itemCarousel = null;

		_hatsCarousel.Destroy();
		_hatsCarousel = null;
		
		base.Destroy();
	}
	
	//---------------------------------------------------------------------------
	private void StartListening()
	{
		_buttonBuy.SignalRelease += HandleButtonReleased;

		_prevFish.SignalRelease += HandleButtonReleased;
		_nextFish.SignalRelease += HandleButtonReleased;

		_prevItem.SignalRelease += HandleButtonReleased;
		_nextItem.SignalRelease += HandleButtonReleased;

		_prevHat.SignalRelease += HandleButtonReleased;
		_nextHat.SignalRelease += HandleButtonReleased;

		_fishCarousel.SelectionChanged += HandleCarouselSelectionChanged;
		_itemCarousel.SelectionChanged += HandleCarouselSelectionChanged;
		_hatsCarousel.SelectionChanged += HandleCarouselSelectionChanged;

		_fishCarousel.SelectionChangeStarted += HandleCarouselSelectionChangeStarted;
		_itemCarousel.SelectionChangeStarted += HandleCarouselSelectionChangeStarted;
		_hatsCarousel.SelectionChangeStarted += HandleCarouselSelectionChangeStarted;
	}
	
	//---------------------------------------------------------------------------
	private void StopListening()
	{
		_buttonBuy.SignalRelease -= HandleButtonReleased;

		_prevFish.SignalRelease -= HandleButtonReleased;
		_nextFish.SignalRelease -= HandleButtonReleased;
		
		_prevItem.SignalRelease -= HandleButtonReleased;
		_nextItem.SignalRelease -= HandleButtonReleased;

		_prevHat.SignalRelease -= HandleButtonReleased;
		_nextHat.SignalRelease -= HandleButtonReleased;

		_fishCarousel.SelectionChanged -= HandleCarouselSelectionChanged;
		_itemCarousel.SelectionChanged -= HandleCarouselSelectionChanged;
		_hatsCarousel.SelectionChanged -= HandleCarouselSelectionChanged;

		_fishCarousel.SelectionChangeStarted -= HandleCarouselSelectionChangeStarted;
		_itemCarousel.SelectionChangeStarted -= HandleCarouselSelectionChangeStarted;
		_hatsCarousel.SelectionChangeStarted -= HandleCarouselSelectionChangeStarted;
	}
	
	//---------------------------------------------------------------------------
	private void CheckSelections()
	{
		// A row that is owned, or is the free default ("Fry" for themes, "Empty" for items and
		// hats), is written to Settings at once. Any other row adds its price to payNeeded.
		// Example: an unowned theme at 100, an owned item and an unowned hat at 50 give 150. The
		// buy button then grows in, while Settings keeps the previous theme and hat.
		int payNeeded = 0;

		FishTheme theme = FishThemes.instance.GetTheme(_fishCarousel.selected);
		
		if (ShopData.instance.ownsFishItem(theme.name) || theme.name.Equals("Fry"))
		{
			Settings.instance.fishTheme = theme.name;
			Settings.instance.Save();
		}
		else payNeeded += theme.price;

		FishItem item = FishItems.instance.GetItem(_itemCarousel.selected);
		
		if (ShopData.instance.ownsFishItem(item.name) || item.name.Equals("Empty"))
		{
			Settings.instance.fishItem = item.name;
			Settings.instance.Save();
		}
		else payNeeded += item.price;
		
		FishHat hat = FishHats.instance.GetHat(_hatsCarousel.selected);
		
		if (ShopData.instance.ownsFishItem(hat.name) || hat.name.Equals("Empty"))
		{
			Settings.instance.fishHat = hat.name;
			Settings.instance.Save();
		}
		else payNeeded += hat.price;
		
		if (payNeeded > 0)
		{
			// BackOut easing makes the button overshoot as it appears; hiding it uses a plain
			// linear shrink.
			Go.to(_buttonBuy, 0.25f, new TweenConfig().floatProp("scale", 1).setEaseType(EaseType.BackOut));
		}
		else
		{
			Go.to(_buttonBuy, 0.25f, new TweenConfig().floatProp("scale", 0).setEaseType(EaseType.Linear));
		}

		//Remove the price marker from all elements that was bought

		for (int i = 0; i < _fishCarousel.Count; i++)
		{
			FishCarouselElement element = _fishCarousel.GetElement(i) as FishCarouselElement;

			theme = FishThemes.instance.GetTheme(i);
			if (ShopData.instance.ownsFishItem(theme.name))
			{
				element.RemovePriceTag();
			}
		}

		for (int i = 0; i < _itemCarousel.Count; i++)
		{
			FishCarouselElement element = _itemCarousel.GetElement(i) as FishCarouselElement;
			
			item = FishItems.instance.GetItem(i);
			if (ShopData.instance.ownsFishItem(item.name))
			{
				element.RemovePriceTag();
			}
		}

		for (int i = 0; i < _hatsCarousel.Count; i++)
		{
			FishCarouselElement element = _hatsCarousel.GetElement(i) as FishCarouselElement;
			
			hat = FishHats.instance.GetHat(i);
			if (ShopData.instance.ownsFishItem(hat.name))
			{
				element.RemovePriceTag();
			}

		}
	}
	
	//---------------------------------------------------------------------------
	private void UpdateFishItem()
	{
		// Swaps the sprite's element and sets the target back to 1. Update then grows the preview
		// again after HandleCarouselSelectionChangeStarted shrank it.
		_fishItemProgressDest = 1;

		FishItem item = FishItems.instance.GetItem(_itemCarousel.selected);
		_fishItem.element = Futile.atlasManager.GetElementWithName(item.element);
	}
	
	//---------------------------------------------------------------------------
	private void UpdateFishHat()
	{
		_fishHatProgressDest = 1;

		FishHat hat = FishHats.instance.GetHat(_hatsCarousel.selected);
		_fishHat.element = Futile.atlasManager.GetElementWithName(hat.element);
	}
	
	//---------------------------------------------------------------------------
	private void HandleCarouselSelectionChanged(Carousel carousel)
	{
		// A change on the theme carousel has no preview to update and only reaches
		// CheckSelections.
		if (carousel == _itemCarousel)
		{
			UpdateFishItem();
		}
		
		if (carousel == _hatsCarousel)
		{
			UpdateFishHat();
		}

		CheckSelections();
	}
	
	//---------------------------------------------------------------------------
	private void HandleCarouselSelectionChangeStarted(Carousel carousel)
	{
		// Dropping the target to 0 shrinks the matching preview while its carousel slides, so the
		// element swap happens out of sight.
		if (carousel == _itemCarousel)
		{
			_fishItemProgressDest = 0;
		}
		
		if (carousel == _hatsCarousel)
		{
			_fishHatProgressDest = 0;
		}
	}
	
	//---------------------------------------------------------------------------
	private void HandleButtonReleased(FButton button)
	{
		if (button == _nextFish)
		{
			_fishCarousel.Next();
		}
		else if (button == _prevFish)
		{
			_fishCarousel.Prev();
		}
		else if (button == _nextItem)
		{
			_itemCarousel.Next();
		}
		else if (button == _prevItem)
		{
			_itemCarousel.Prev();
		}
		else if (button == _nextHat)
		{
			_hatsCarousel.Next();
		}
		else if (button == _prevHat)
		{
			_hatsCarousel.Prev();
		}
		else if (button == _buttonBuy)
		{
			// Unlike CheckSelections, this total has no exception for "Fry" or "Empty". Every
			// selection not in ShopData adds its price.
			FishTheme theme = FishThemes.instance.GetTheme(_fishCarousel.selected);
			FishItem item = FishItems.instance.GetItem(_itemCarousel.selected);
			FishHat hat = FishHats.instance.GetHat(_hatsCarousel.selected);
			
			int payNeeded = 0;
			
			if (!ShopData.instance.ownsFishItem(theme.name))
				payNeeded += theme.price;
			
			if (!ShopData.instance.ownsFishItem(item.name))
				payNeeded += item.price;
			
			if (!ShopData.instance.ownsFishItem(hat.name))
				payNeeded += hat.price;
			
			// An equal balance is enough. A total of 150 with exactly 150 coins opens the dialog.
			if (payNeeded <= Stats.instance.coinsBalance)
			{
				// Blocks all button and carousel input while the dialog is open;
				// HandleDialogClosed subscribes again.
				StopListening();

				_dialog = new DialogShopOutfit(theme.name, item.name, hat.name);
				_dialog.DialogClosed += HandleDialogClosed;
				_dialog.Show(DialogAnimations.GrowShrinkAlpha);
				AddChild(_dialog);
				
				DoBuyDialogOpened();
			}
			else
			{
				// Listeners stay attached on this path, so the page keeps reacting while the bank
				// dialog is shown.
				Bank.instance.OpenBankDialog(TextManager.GetInstance().GetText("STORE_NOT_ENOUGH_CLAMS_OUTFIT"), BankMode.Clams_Plus_Doubler);
			}
		}
	}
	
	//---------------------------------------------------------------------------
	protected void HandleDialogClosed(Dialog dialog)
	{
		// After detaching and removing the dialog, the page subscribes again and reruns
		// CheckSelections. This lets purchases made in the dialog reach Settings, the price tags
		// and the buy button.
		dialog.DialogClosed -= HandleDialogClosed;
		dialog.RemoveFromContainer();
		_dialog = null;

		DoBuyDialogClosed();
		
		StartListening();
		CheckSelections();
	}
	
	//---------------------------------------------------------------------------
	public override void Update(float time) 
	{
		// NMMath.Merge moves progress toward its target at a rate scaled by frame time.
		// EaseOutBack then turns that progress into the sprite's scale.
		_fishItemProgress = NMMath.Merge(_fishItemProgress, _fishItemProgressDest, 5 * time);
		_fishItem.scale = NMMath.EaseOutBack(_fishItemProgress);

		_fishHatProgress = NMMath.Merge(_fishHatProgress, _fishHatProgressDest, 5 * time);
		_fishHat.scale = NMMath.EaseOutBack(_fishHatProgress);

		base.Update(time);
	}
}
