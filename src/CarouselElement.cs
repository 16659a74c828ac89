/*
 * A container holding one sprite, with its own settable width and height that start at the
 * sprite's size and define a hit rectangle centred on the origin.
 */
using UnityEngine;

public class CarouselElement : FContainer
{
	FSprite _baseElement;

	private float _width;
	private float _height;

	public CarouselElement (string elementName)
	{
		_baseElement = new FSprite(elementName);
		AddChild(_baseElement);

		_width = _baseElement.width;
		_height = _baseElement.height;
	}

	public virtual float width { get { return _width; } set { _width = value; } }
	public virtual float height { get { return _height; } set { _height = value; } }

	public virtual Rect textureRect { get { return _baseElement.textureRect; } }

	/// <summary>
	/// For example, width 100 and height 40 give the rectangle (-50, -20, 100, 40).
	/// </summary>
	public virtual Rect hitRect { get { return new Rect(-_width * 0.5f, -_height * 0.5f, _width, _height); } }
}
