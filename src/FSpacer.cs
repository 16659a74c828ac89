/*
 * Lays out the children added through AddChild along one axis. UpdatePositions measures each child
 * with GetBounds and adds up the lengths plus the gaps. It sets _width and _height including
 * margins, then moves each child so its leading edge sits at a cursor that starts at the left or
 * top margin. Children added through AddStaticChild are never moved. When autoUpdate is off, the
 * caller must run UpdatePositions after adding children or changing spacing or margins.
 */
using System.Collections.Generic;
using UnityEngine;

// Lays its children out in a row or a column, centred on its origin; static ones stay put
public class FSpacer : FContainer
{
	protected FSpacerType _type;
	protected bool _autoUpdate = true;
	protected List<FNode> _spacedChildren = new List<FNode>();

	protected float _spacing;
	protected float _width;
	protected float _height;

	public float marginLeft;
	public float marginRight;
	public float marginTop;
	public float marginBottom;

	public FSpacer(FSpacerType type) : this(type, false)
	{
	}

	public FSpacer(FSpacerType type, bool unused)
	{
		_type = type;
	}

	/// <summary>
	/// The new keyword hides FContainer.AddChild, so a call made through an FContainer reference
	/// adds the node without spacing it.
	/// </summary>
	public new void AddChild(FNode node)
	{
		base.AddChild(node);
		_spacedChildren.Add(node);

		if (_autoUpdate) UpdatePositions();
	}

	public void AddStaticChild(FNode node)
	{
		base.AddChild(node);
	}

	public void UpdatePositions()
	{
		// Children removed from this container by other code are dropped from the list before
		// measuring.
		_spacedChildren.RemoveAll(node => node.container != this);

		float length = 0;
		float thickness = 0;
		foreach (FNode node in _spacedChildren)
		{
			Rect bounds = GetBounds(node);
			length += _type == FSpacerType.Horizontal ? bounds.width : bounds.height;
			thickness = Mathf.Max(thickness, _type == FSpacerType.Horizontal ? bounds.height : bounds.width);
		}
		// The spacing goes only between children: 3 children get 2 gaps, and an empty list gets
		// none.
		length += _spacing * Mathf.Max(_spacedChildren.Count - 1, 0);

		if (_type == FSpacerType.Horizontal)
		{
			_width = length + marginLeft + marginRight;
			_height = thickness + marginTop + marginBottom;
		}
		else
		{
			_width = thickness + marginLeft + marginRight;
			_height = length + marginTop + marginBottom;
		}

		// For example, in a horizontal row with widths 40 and 60, spacing 10 and no margins, the
		// length is 110 and the cursor starts at -55. The first child's left edge goes to -55 and
		// the second's to 5.
		float left = -_width * 0.5f + marginLeft;
		float top = _height * 0.5f - marginTop;
		foreach (FNode node in _spacedChildren)
		{
			Rect bounds = GetBounds(node);
			if (_type == FSpacerType.Horizontal)
			{
				// The offset is added instead of setting x, so a child whose bounds are off-centre
				// from its origin still lines up by its edge.
				node.x += left - bounds.xMin;
				left += bounds.width + _spacing;
			}
			else
			{
				// Vertical layout runs from the top down and aligns each child's top edge, yMax.
				node.y += top - bounds.yMax;
				top -= bounds.height + _spacing;
			}
		}
	}

	// The node's rectangle in its container's space: a spacer's size, a sprite's or a label's own rectangle,
	// or else what its children cover
	public static Rect GetBounds(FNode node)
	{
		Rect local;
		if (node is FSpacer)
		{
			FSpacer spacer = (FSpacer)node;
			// A spacer counts as centred on its origin, which matches how it lays out its own
			// children.
			local = new Rect(-spacer.width * 0.5f, -spacer.height * 0.5f, spacer.width, spacer.height);
		}
		else if (node is FSliceSprite)
		{
			FSliceSprite sprite = (FSliceSprite)node;
			// A slice sprite's rectangle comes from its anchor and size.
			local = new Rect(-sprite.anchorX * sprite.width, -sprite.anchorY * sprite.height, sprite.width, sprite.height);
		}
		else if (node is FSprite)
		{
			local = ((FSprite)node).textureRect;
		}
		else if (node is FLabel)
		{
			local = ((FLabel)node).textRect;
		}
		else if (node is FContainer && ((FContainer)node).GetChildCount() > 0)
		{
			FContainer container = (FContainer)node;
			// A container's bounds are the union of its children's bounds, measured recursively.
			local = GetBounds(container.GetChildAt(0));
			for (int i = 1; i < container.GetChildCount(); i++)
			{
				Rect child = GetBounds(container.GetChildAt(i));
				float xMin = Mathf.Min(local.xMin, child.xMin);
				float yMin = Mathf.Min(local.yMin, child.yMin);
				local = new Rect(xMin, yMin, Mathf.Max(local.xMax, child.xMax) - xMin, Mathf.Max(local.yMax, child.yMax) - yMin);
			}
		}
		else
		{
			// An empty container, or any other kind of node, counts as a zero-size point at its
			// position.
			local = new Rect(0, 0, 0, 0);
		}
		// Moves the local rectangle into the parent's space using the node's position and scale;
		// rotation is not taken into account.
		return new Rect(node.x + local.x * node.scaleX, node.y + local.y * node.scaleY, local.width * node.scaleX, local.height * node.scaleY);
	}

	public float spacing
	{
		get { return _spacing; }
		set
		{
			_spacing = value;
			if (_autoUpdate) UpdatePositions();
		}
	}

	public bool autoUpdate
	{
		get { return _autoUpdate; }
		set { _autoUpdate = value; }
	}

	public float width
	{
		get { return _width; }
		// This only overwrites the stored size; the next UpdatePositions recomputes it.
		set { _width = value; }
	}

	public float height
	{
		get { return _height; }
		set { _height = value; }
	}

	public float halfWidth
	{
		get { return _width * 0.5f; }
	}

	public float halfHeight
	{
		get { return _height * 0.5f; }
	}
}
