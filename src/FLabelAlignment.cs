/// <summary>
/// Label alignment choices; Center is zero, so it is the default value.
/// </summary>
public enum FLabelAlignment
{
	Center,
	Left,
	Right,
	Custom
}
