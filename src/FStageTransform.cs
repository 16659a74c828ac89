/*
 * Position, rotation and local scale grouped as one value type, using Transform-style field names.
 */
using UnityEngine;

public struct FStageTransform
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localScale;
}
