using UnityEngine;

/// <summary>
/// A sprite tiled over a given size and coloured from colorTop down to colorBottom: an Ocean without the
/// narrower far edge. width and height are the whole size, scale included.
/// </summary>
public class FilledSprite : Ocean
{
	public string name;

	public FilledSprite(string elementName, float width, float height, float tileScaleX, float tileScaleY) : base(elementName, width, height, tileScaleX, tileScaleY)
	{
	}

	public override float width
	{
		get { return totalWidth; }
	}

	public override float height
	{
		get { return totalHeight; }
	}
}
