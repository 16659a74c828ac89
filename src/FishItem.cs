/// <summary>
/// An item loaded from JSON; outfit purchases skip items priced 0.
/// </summary>
public class FishItem
{
	public string name;
	public string element;
	public string shopElement;
	public int price;
}
