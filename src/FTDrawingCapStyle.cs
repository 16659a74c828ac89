/// <summary>
/// Explicit numbers 0 to 4 keep each cap style's serialized value stable.
/// </summary>
public enum FTDrawingCapStyle							///! SERIALIZE
{
	NONE 	   = 0,
	ROUND      = 1,
	SQUARE     = 2,
    TRIANGLE   = 3,
    ARROW      = 4
}
