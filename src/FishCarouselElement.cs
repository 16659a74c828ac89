using UnityEngine;

// An outfit in the shop's carousels, with a price tag while it is not owned
public class FishCarouselElement : CarouselElement
{
	private FSpacer _priceTag;

	public FishCarouselElement(string shopElement, int price, bool owned) : base(shopElement)
	{
		// The free outfits (Fry, Empty) cost 0 and get no tag
		if (!owned && price > 0)
		{
			_priceTag = new FSpacer(FSpacerType.Horizontal);
			_priceTag.spacing = 2;

			FSprite coin = new FSprite("Coin_0");
			coin.scale = 0.5f;
			_priceTag.AddChild(coin);
			_priceTag.AddChild(new FLabel("Font_Small", price.ToString("#,##0")));

			_priceTag.y = -height * 0.5f;
			AddChild(_priceTag);
		}
	}

	public void RemovePriceTag()
	{
		if (_priceTag != null)
		{
			_priceTag.RemoveFromContainer();
			_priceTag = null;
		}
	}
}
