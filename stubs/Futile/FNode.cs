// Stands in for Futile (the 2D framework the game is written on): FNode, the base of the scene graph.
// Nothing is drawn; position, scale, rotation (degrees, clockwise), alpha and visibility are kept for the
// game logic, the touches and Futile.DescribeScreen.
using UnityEngine;

public class FNode
{
	protected float _x;
	protected float _y;
	protected float _scaleX = 1;
	protected float _scaleY = 1;
	protected float _rotation;
	protected float _alpha = 1;
	protected bool _isVisible = true;
	protected float _sortZ;

	protected bool _isOnStage;
	protected bool _isAlphaDirty;
	protected bool _isMatrixDirty;
	/// <summary>
	/// Never updated in this stub, so it stays the identity; Futile keeps it in step with the
	/// node's transform.
	/// </summary>
	protected FMatrix _concatenatedMatrix = new FMatrix();

	internal FContainer _container;
	internal FStage _stage;

	bool _isSingleTouchable;
	Futile.FutileUpdateDelegate _updateDelegate;

	public object data;

	public float x { get { return _x; } set { _x = value; } }
	public float y { get { return _y; } set { _y = value; } }
	public float scaleX { get { return _scaleX; } set { _scaleX = value; } }
	public float scaleY { get { return _scaleY; } set { _scaleY = value; } }
	public float scale { get { return _scaleX; } set { _scaleX = _scaleY = value; } }
	public float rotation { get { return _rotation; } set { _rotation = value; } }
	public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
	public bool isVisible { get { return _isVisible; } set { _isVisible = value; } }
	public float sortZ { get { return _sortZ; } set { _sortZ = value; } }

	internal bool isOnStage { get { return _isOnStage; } }

	public FContainer container { get { return _container; } }
	public FStage stage { get { return _stage; } }

	public virtual void HandleAddedToStage()
	{
		_isOnStage = true;
		if (_isSingleTouchable) Futile.touchManager.AddSingleTouchTarget(this as FSingleTouchableInterface);
		if (_updateDelegate != null) Futile.instance.AddUpdateNode(this);
	}

	public virtual void HandleRemovedFromStage()
	{
		_isOnStage = false;
		_stage = null;
		if (_isSingleTouchable) Futile.touchManager.RemoveSingleTouchTarget(this as FSingleTouchableInterface);
		if (_updateDelegate != null) Futile.instance.RemoveUpdateNode(this);
	}

	public void RemoveFromContainer()
	{
		if (_container != null) _container.RemoveChild(this);
	}

	public void MoveToBack()
	{
		if (_container != null) _container.AddChildAtIndex(this, 0);
	}

	public void MoveToFront()
	{
		if (_container != null) _container.AddChild(this);
	}

	// The callback runs once a frame while the node is on a stage; a new one replaces the old one
	public void ListenForUpdate(Futile.FutileUpdateDelegate updateDelegate)
	{
		_updateDelegate = updateDelegate;
		if (_isOnStage) Futile.instance.AddUpdateNode(this);
	}

	// (LevelMarker calls it from its finalizer, which may run after a test has dropped the scene and Futile with it)
	public void RemoveListenForUpdate()
	{
		_updateDelegate = null;
		if (_isOnStage && Futile.instance != null) Futile.instance.RemoveUpdateNode(this);
	}

	internal void RunUpdate()
	{
		if (_isOnStage && _updateDelegate != null) _updateDelegate();
	}

	// The node (an FSingleTouchableInterface) gets the touches while it is on a stage
	public void EnableSingleTouch()
	{
		_isSingleTouchable = true;
		if (_isOnStage) Futile.touchManager.AddSingleTouchTarget(this as FSingleTouchableInterface);
	}

	public void DisableSingleTouch()
	{
		_isSingleTouchable = false;
		if (_isOnStage) Futile.touchManager.RemoveSingleTouchTarget(this as FSingleTouchableInterface);
	}

	protected bool IsAncestryVisible()
	{
		for (FNode node = this; node != null; node = node._container)
		{
			if (!node._isVisible) return false;
		}
		return true;
	}

	// Points go from the node's space to its container's: scale, then rotate, then move
	Vector2 LocalToParent(Vector2 point)
	{
		float radians = _rotation * Mathf.PI / 180f;
		float cos = Mathf.Cos(radians);
		float sin = Mathf.Sin(radians);
		float sx = point.x * _scaleX;
		float sy = point.y * _scaleY;
		return new Vector2(_x + sx * cos + sy * sin, _y - sx * sin + sy * cos);
	}

	Vector2 ParentToLocal(Vector2 point)
	{
		float radians = _rotation * Mathf.PI / 180f;
		float cos = Mathf.Cos(radians);
		float sin = Mathf.Sin(radians);
		float dx = point.x - _x;
		float dy = point.y - _y;
		return new Vector2((dx * cos - dy * sin) / _scaleX, (dx * sin + dy * cos) / _scaleY);
	}

	// Global = the space of the screen: points from its centre, y up (the stage's own transform included)
	public Vector2 LocalToGlobal(Vector2 localPoint)
	{
		Vector2 point = LocalToParent(localPoint);
		return _container != null ? _container.LocalToGlobal(point) : point;
	}

	public Vector2 GlobalToLocal(Vector2 globalPoint)
	{
		Vector2 point = _container != null ? _container.GlobalToLocal(globalPoint) : globalPoint;
		return ParentToLocal(point);
	}

	public Vector2 LocalToOther(Vector2 localPoint, FNode otherNode)
	{
		return otherNode.GlobalToLocal(LocalToGlobal(localPoint));
	}
}

// The matrix that the game's mesh sprites apply to their vertices (render-only)
public class FMatrix
{
	public float a = 1;
	public float b = 0;
	public float c = 0;
	public float d = 1;
	public float tx = 0;
	public float ty = 0;

	public void ApplyVector3FromLocalVector2(ref Vector3 outVector, Vector2 localVector, float z = 0)
	{
		outVector.x = a * localVector.x + c * localVector.y + tx;
		outVector.y = b * localVector.x + d * localVector.y + ty;
		outVector.z = z;
	}
}
