/*
 * Gives the platform's largest supported texture size, read from Unity's SystemInfo.
 */
using UnityEngine;

public class MaxGLTextureSize
{
	public static int Get()
	{
		return SystemInfo.maxTextureSize;
	}
}
