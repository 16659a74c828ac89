// Stands in for Futile (the 2D framework the game is written on): FSprite and its kinds. Nothing is drawn;
// the size comes from the element and the scale, and the render-layer fields that the game's own mesh sprites
// fill in PopulateRenderLayer are plain (PopulateRenderLayer is never called).
using UnityEngine;

public class FSprite : FNode
{
	protected FAtlasElement _element;
	protected FShader _shader = FShader.Basic;
	protected float _anchorX = 0.5f;
	protected float _anchorY = 0.5f;
	protected Color _color = Color.white;
	protected Vector2[] _localVertices = new Vector2[4];
	protected bool _isMeshDirty;
	protected int _firstFacetIndex = -1;
	protected FFacetRenderLayer _renderLayer;

	protected FSprite()
	{
	}

	public FSprite(string elementName) : this(Futile.atlasManager.GetElementWithName(elementName))
	{
	}

	public FSprite(FAtlasElement element)
	{
		Init(FFacetType.Quad, element, 1);
	}

	protected void Init(FFacetType facetType, FAtlasElement element, int numberOfFacets)
	{
		_element = element;
		UpdateLocalVertices();
	}

	public FAtlasElement element
	{
		get { return _element; }
		set { _element = value; UpdateLocalVertices(); }
	}

	public void SetElementByName(string elementName)
	{
		element = Futile.atlasManager.GetElementWithName(elementName);
	}

	// The element's rectangle around the anchor, unscaled
	public Rect textureRect
	{
		get
		{
			Vector2 size = _element.sourceSize;
			return new Rect(-_anchorX * size.x, -_anchorY * size.y, size.x, size.y);
		}
	}

	// Corners top left, top right, bottom right, bottom left
	public virtual void UpdateLocalVertices()
	{
		Rect rect = textureRect;
		_localVertices[0].Set(rect.xMin, rect.yMax);
		_localVertices[1].Set(rect.xMax, rect.yMax);
		_localVertices[2].Set(rect.xMax, rect.yMin);
		_localVertices[3].Set(rect.xMin, rect.yMin);
	}

	public virtual void PopulateRenderLayer()
	{
	}

	public virtual float width
	{
		get { return _scaleX * _element.sourceSize.x; }
		set { _scaleX = value / _element.sourceSize.x; }
	}

	public virtual float height
	{
		get { return _scaleY * _element.sourceSize.y; }
		set { _scaleY = value / _element.sourceSize.y; }
	}

	public float anchorX { get { return _anchorX; } set { _anchorX = value; UpdateLocalVertices(); } }
	public float anchorY { get { return _anchorY; } set { _anchorY = value; UpdateLocalVertices(); } }
	public Color color { get { return _color; } set { _color = value; } }
	public FShader shader { get { return _shader; } set { _shader = value; } }
}

// A sprite stretched to a given size; the insets only matter to drawing
public class FSliceSprite : FSprite
{
	protected float _width;
	protected float _height;

	public FSliceSprite(string elementName, float width, float height, float insetTop, float insetRight, float insetBottom, float insetLeft) : base(elementName)
	{
		_width = width;
		_height = height;
	}

	public override float width { get { return _width; } set { _width = value; } }
	public override float height { get { return _height; } set { _height = value; } }
}

// A progress bar: the wipe amounts only matter to drawing
public class FWipeSprite : FSprite
{
	protected float _wipeLeftAmount = 1;
	protected float _wipeRightAmount = 1;

	public FWipeSprite(string elementName) : base(elementName)
	{
	}

	public float wipeLeftAmount { get { return _wipeLeftAmount; } set { _wipeLeftAmount = value; } }
	public float wipeRightAmount { get { return _wipeRightAmount; } set { _wipeRightAmount = value; } }
}

// Lines drawn for debugging (Bottom.DrawDebug); nothing is drawn
public class FDrawingSprite : FNode
{
	public void MoveTo(float x, float y)
	{
	}

	public void LineTo(float x, float y)
	{
	}
}

public class FFacetType
{
	public static FFacetType Quad = new FFacetType();
}

// The vertex arrays that a mesh sprite writes its four corners per facet into
public class FFacetRenderLayer
{
	public Color[] colors = new Color[0];
	public Vector3[] vertices = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];

	public void HandleVertsChange()
	{
	}
}

public class FShader
{
	public static FShader Basic = new FShader("Basic");
	public static FShader Additive = new FShader("Additive");
	public static FShader Solid = new FShader("Solid");
	public static FShader SolidColored = new FShader("SolidColored");

	public string name;

	FShader(string name)
	{
		this.name = name;
	}

	public static FShader CreateShader(string name, Shader shader)
	{
		return new FShader(name);
	}
}
