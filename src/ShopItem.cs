/// <summary>
/// Holds one shop entry's id, type, display details, counts and equipped flag.
/// </summary>
public class ShopItem
{
	public string shopItemId;
	public ShopItemTypes type;
	public string element;
	public string name;
	public int availableCount;
	public int ownCount;
	public bool equiped;
}
