/// <summary>
/// Spacer direction: Horizontal or Vertical, with Horizontal as the zero default.
/// </summary>
public enum FSpacerType
{
	Horizontal,
	Vertical
}
