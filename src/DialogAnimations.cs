/// <summary>
/// Dialog open and close animations; None is zero and differs from Instant.
/// </summary>
public enum DialogAnimations
{
	None,
	Instant,
	SlideLeft,
	SlideRight,
	SlideUp,
	SlideDown,
	GrowShrink,
	GrowShrinkAlpha
}
