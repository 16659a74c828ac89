/// <summary>
/// Quality levels Low, Medium and High, declared in rising order.
/// </summary>
public enum QualityLevel							///! SERIALIZE
{
	Low,
	Medium,
	High
}
