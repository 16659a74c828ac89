/// <summary>
/// Only one shop item type exists: Powerup, with value zero.
/// </summary>
public enum ShopItemTypes
{
	Powerup
}
