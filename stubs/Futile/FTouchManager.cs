// Stands in for Futile (the 2D framework the game is written on): the single-touch dispatch. Each frame the
// engine's touches (pixels from the bottom left) become FTouches in points from the screen's centre, y up.
// A touch that begins is offered to the targets from the top down (later stage first, then the last drawn
// node first); the first that takes it gets its moves and its end. Targets added or removed meanwhile wait
// until the dispatch is over. There is no multi-touch dispatch: nothing in the game uses it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public interface FSingleTouchableInterface
{
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
}

public class FTouchManager
{
	List<FSingleTouchableInterface> _targets = new List<FSingleTouchableInterface>();
	List<FSingleTouchableInterface> _targetsToAdd = new List<FSingleTouchableInterface>();
	List<FSingleTouchableInterface> _targetsToRemove = new List<FSingleTouchableInterface>();
	Dictionary<int, FSingleTouchableInterface> _touchOwners = new Dictionary<int, FSingleTouchableInterface>();
	bool _isDispatching;

	public void AddSingleTouchTarget(FSingleTouchableInterface target)
	{
		if (_isDispatching)
		{
			_targetsToRemove.Remove(target);
			if (!_targetsToAdd.Contains(target)) _targetsToAdd.Add(target);
		}
		else if (!_targets.Contains(target))
		{
			_targets.Add(target);
		}
	}

	public void RemoveSingleTouchTarget(FSingleTouchableInterface target)
	{
		if (_isDispatching)
		{
			_targetsToAdd.Remove(target);
			if (!_targetsToRemove.Contains(target)) _targetsToRemove.Add(target);
		}
		else
		{
			_targets.Remove(target);
			foreach (KeyValuePair<int, FSingleTouchableInterface> owner in _touchOwners.ToArray())
			{
				if (owner.Value == target) _touchOwners.Remove(owner.Key);
			}
		}
	}

	internal void Update()
	{
		_isDispatching = true;
		foreach (Touch unityTouch in Input.touches)
		{
			FTouch touch = new FTouch();
			touch.fingerId = unityTouch.fingerId;
			touch.position = new Vector2((unityTouch.position.x - Screen.width * 0.5f) / Futile.displayScale, (unityTouch.position.y - Screen.height * 0.5f) / Futile.displayScale);
			touch.deltaPosition = unityTouch.deltaPosition * (1 / Futile.displayScale);
			touch.deltaTime = unityTouch.deltaTime;
			touch.tapCount = unityTouch.tapCount;
			touch.phase = unityTouch.phase;
			Dispatch(touch);
		}
		_isDispatching = false;

		foreach (FSingleTouchableInterface target in _targetsToRemove) RemoveSingleTouchTarget(target);
		foreach (FSingleTouchableInterface target in _targetsToAdd) AddSingleTouchTarget(target);
		_targetsToRemove.Clear();
		_targetsToAdd.Clear();
	}

	void Dispatch(FTouch touch)
	{
		FSingleTouchableInterface owner;
		if (touch.phase == TouchPhase.Began)
		{
			foreach (FSingleTouchableInterface target in TargetsFromTheTop())
			{
				if (target.HandleSingleTouchBegan(touch))
				{
					_touchOwners[touch.fingerId] = target;
					break;
				}
			}
		}
		else if (_touchOwners.TryGetValue(touch.fingerId, out owner))
		{
			if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
			{
				owner.HandleSingleTouchMoved(touch);
			}
			else
			{
				_touchOwners.Remove(touch.fingerId);
				owner.HandleSingleTouchEnded(touch);
			}
		}
	}

	// The targets that are on a stage, by draw order: stages in the order added, each node before its children
	List<FSingleTouchableInterface> TargetsFromTheTop()
	{
		Dictionary<FNode, int> drawOrder = new Dictionary<FNode, int>();
		foreach (FStage stage in Futile._stages) NumberInDrawOrder(stage, drawOrder);

		return _targets.Where(target => target is FNode && drawOrder.ContainsKey((FNode)target))
			.OrderByDescending(target => drawOrder[(FNode)target]).ToList();
	}

	static void NumberInDrawOrder(FNode node, Dictionary<FNode, int> drawOrder)
	{
		drawOrder[node] = drawOrder.Count;
		FContainer container = node as FContainer;
		if (container == null) return;
		foreach (FNode child in container.childrenInDrawOrder) NumberInDrawOrder(child, drawOrder);
	}
}
