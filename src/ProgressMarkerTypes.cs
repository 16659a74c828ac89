/// <summary>
/// Progress marker kinds, with odd and even section markers kept as separate values.
/// </summary>
public enum ProgressMarkerTypes
{
	Shark,
	Record,
	Score,
	Bottle,
	Section_Odd,
	Section_Even
}
