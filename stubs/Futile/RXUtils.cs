// Stands in for Futile's RX helpers (RXUtils): the ones that the game calls.
using System.Collections.Generic;
using UnityEngine;

public static class RXColor
{
	// Hue, saturation and lightness from 0 to 1 (the hue wraps)
	public static Color ColorFromHSL(float hue, float saturation, float lightness)
	{
		float q = lightness < 0.5f ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
		float p = 2 * lightness - q;
		return new Color(HueToChannel(p, q, hue + 1 / 3f), HueToChannel(p, q, hue), HueToChannel(p, q, hue - 1 / 3f));
	}

	static float HueToChannel(float p, float q, float t)
	{
		t = RXMath.Wrap(t, 1);
		if (t < 1 / 6f) return p + (q - p) * 6 * t;
		if (t < 1 / 2f) return q;
		if (t < 2 / 3f) return p + (q - p) * (2 / 3f - t) * 6;
		return p;
	}
}

public static class RXMath
{
	public static float Wrap(float input, float range)
	{
		return (input + range * 1000000) % range;
	}
}

public static class RXListExtensions
{
	// The last item, left in the list
	public static T GetLastObject<T>(this List<T> list)
	{
		return list[list.Count - 1];
	}
}

public static class RXRectExtensions
{
	public static Rect CloneWithExpansion(this Rect rect, float expansion)
	{
		return new Rect(rect.x - expansion, rect.y - expansion, rect.width + expansion * 2, rect.height + expansion * 2);
	}
}

public static class RXGoKitExtensions
{
	// When the tween is done, its target node leaves its container
	public static TweenConfig removeWhenComplete(this TweenConfig config)
	{
		return config.onComplete(tween => ((tween as Tween).target as FNode).RemoveFromContainer());
	}
}
