using UnityEngine;

// tilesX copies of an element side by side; width and height are those of one tile
public class TiledSprite : FSprite
{
	private int _tilesX;

	public TiledSprite(string elementName, int tilesX, int tilesY)
	{
		_tilesX = tilesX;
		this.Init(FFacetType.Quad, Futile.atlasManager.GetElementWithName(elementName), _tilesX * tilesY);
	}

	public int tilesX
	{
		get { return _tilesX; }
	}
}
