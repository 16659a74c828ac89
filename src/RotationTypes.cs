/// <summary>
/// Rotation is given either as a start and end, or as a per-second rate.
/// </summary>
public	enum 	RotationTypes							///! SERIALIZE
{
	StartEnd,
	PerSecond,
}
