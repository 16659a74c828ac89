/// <summary>
/// A fish skin loaded from JSON: element names for each body part, a trail colour stored as a uint,
/// and a price.
/// </summary>
public class FishTheme
{
	public string name;
	public string tail;
	public string bodyNormal;
	public string bodyFlying;
	public string teeth;
	public string eyesOpen;
	public string eyesClosed;
	public string cheeks;
	public string panic;
	public string silhouetteElement;
	public string shopElement;
	public uint trailColor;
	public int price;
}
