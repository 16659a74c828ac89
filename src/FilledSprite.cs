using UnityEngine;

// A sprite tiled over a size and coloured from colorTop down to colorBottom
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
