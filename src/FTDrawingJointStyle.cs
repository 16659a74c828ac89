/// <summary>
/// Joint styles are pinned to numbers 0 to 2, so serialized values stay stable.
/// </summary>
public enum FTDrawingJointStyle							///! SERIALIZE
{
	MITER = 0,
	ROUND = 1,
	BEVEL = 2
}
