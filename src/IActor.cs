/*
 * Contract for an object placed on the field: a per-frame update with offsets, tests against a
 * left, right, top and bottom rect, a field position and size, layer membership, and an optional
 * collision rect plus up to two collision circles.
 */
using UnityEngine;

///! GENERATE_INJECTION_CODE
public interface IActor
{
	void Refresh();
	void Update(float time, float offsetX, float offsetY);
	
	bool IsInRect(float left, float right, float top, float bottom);
	void CheckVisibility(float left, float right, float top, float bottom);
	
	float fieldX { get; set; }
	float fieldY { get; set; }
	float width { get; set; }
	float height { get; set; }
	ActorTypes type { get; set; }
	bool obsolete { get; set; }
	bool inLayer { get; set; }
	bool hasBeenVisible { get; set; }
	FContainer layer { get; set; }
	
	/// <summary>
	/// Each collision shape is paired with a use flag that says whether it applies.
	/// </summary>
	bool useCollisionRect { get; set; } 
	Rect collisionRect { get; set; }
	
	bool useCollisionCircle1 { get; set; }
	Vector2 collisionCircle1 { get; set; }
	float collisionRadius1 { get; set; }
	
	bool useCollisionCircle2 { get; set; }
	Vector2 collisionCircle2 { get; set; }
	float collisionRadius2 { get; set; }
	
	ActorVisibilityBehaviour visibilityBehaviour { get; set; }
}
