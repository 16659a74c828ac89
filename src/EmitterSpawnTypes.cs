/// <summary>
/// Spawn shape options for an emitter: Point or Circle, Point being zero.
/// </summary>
public enum EmitterSpawnTypes
{
	Point,
	Circle
}
