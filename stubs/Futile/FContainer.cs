// Stands in for Futile (the 2D framework the game is written on): FContainer and FStage, the nodes that hold
// other nodes. Child order is draw order and touch order (the last child is on top).
using System;
using System.Collections.Generic;
using System.Linq;

public class FContainer : FNode
{
	protected List<FNode> _childNodes = new List<FNode>();
	protected bool _shouldSortByZ;

	// The node goes to the end (on top); a node of another container leaves that one first
	public void AddChild(FNode node)
	{
		AddChildAtIndex(node, _childNodes.Count);
	}

	public void AddChildAtIndex(FNode node, int index)
	{
		if (node._container == this)
		{
			_childNodes.Remove(node);
			_childNodes.Insert(Math.Min(index, _childNodes.Count), node);
			return;
		}

		node.RemoveFromContainer();
		_childNodes.Insert(Math.Min(index, _childNodes.Count), node);
		node._container = this;
		if (_isOnStage)
		{
			node._stage = _stage;
			node.HandleAddedToStage();
		}
	}

	public void RemoveChild(FNode node)
	{
		if (node._container != this) return;

		_childNodes.Remove(node);
		node._container = null;
		if (_isOnStage) node.HandleRemovedFromStage();
	}

	public void RemoveAllChildren()
	{
		foreach (FNode node in _childNodes.ToArray()) RemoveChild(node);
	}

	public int GetChildCount()
	{
		return _childNodes.Count;
	}

	public FNode GetChildAt(int index)
	{
		return _childNodes[index];
	}

	// Children are drawn (and touched) in the order of their sortZ, lowest first
	public bool shouldSortByZ { get { return _shouldSortByZ; } set { _shouldSortByZ = value; } }

	internal IEnumerable<FNode> childrenInDrawOrder
	{
		get { return _shouldSortByZ ? _childNodes.OrderBy(node => node.sortZ) : _childNodes; }
	}

	public override void HandleAddedToStage()
	{
		base.HandleAddedToStage();
		foreach (FNode node in _childNodes.ToArray())
		{
			if (node._container != this || node.isOnStage) continue;
			node._stage = _stage;
			node.HandleAddedToStage();
		}
	}

	public override void HandleRemovedFromStage()
	{
		base.HandleRemovedFromStage();
		foreach (FNode node in _childNodes.ToArray())
		{
			if (node._container == this && node.isOnStage) node.HandleRemovedFromStage();
		}
	}
}

// A root of the scene graph: Futile.AddStage puts it on screen; later stages are on top
public class FStage : FContainer
{
	public string name;

	FRenderer _renderer = new FRenderer();

	public FStage(string name)
	{
		this.name = name;
	}

	public FRenderer renderer { get { return _renderer; } }

	public void HandleFacetsChanged()
	{
	}
}

// Nothing is drawn, so there is nothing to clear
public class FRenderer
{
	public void Clear()
	{
	}
}

public class FDebugFrameRateGraph : FContainer
{
}
