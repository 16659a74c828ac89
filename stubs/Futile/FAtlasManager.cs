// Stands in for Futile (the 2D framework the game is written on): the atlases and fonts. Their files are not
// here, so loading does nothing, and every element is a blank ELEMENT_WIDTH x ELEMENT_HEIGHT points with the asked name.
using UnityEngine;

public class FAtlasManager
{
	public const float ELEMENT_WIDTH = 128;
	public const float ELEMENT_HEIGHT = 64;

	public void LoadAtlas(string atlasPath)
	{
	}

	public void UnloadAtlas(string atlasPath)
	{
	}

	public void LoadFont(string name, string elementName, string configPath, float offsetX, float offsetY)
	{
	}

	public void UnloadFont(string name)
	{
	}

	public FAtlasElement GetElementWithName(string elementName)
	{
		FAtlasElement element = new FAtlasElement();
		element.name = elementName;
		element.sourceSize = new Vector2(ELEMENT_WIDTH, ELEMENT_HEIGHT);
		element.sourceRect = new Rect(0, 0, ELEMENT_WIDTH, ELEMENT_HEIGHT);
		return element;
	}
}

// A picture in an atlas: its size in points, and where it lies in the texture (render-only)
public class FAtlasElement
{
	public string name;
	public Rect sourceRect;
	public Vector2 sourceSize;
	public Vector2 uvTopLeft = new Vector2(0, 1);
	public Vector2 uvTopRight = new Vector2(1, 1);
	public Vector2 uvBottomRight = new Vector2(1, 0);
	public Vector2 uvBottomLeft = new Vector2(0, 0);
}
