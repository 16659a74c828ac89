// Stands in for GoKit, the tween library: Go.to animates named public float properties of a target (alpha, x,
// y, scale, rotation) a little every frame, by Time.smoothDeltaTime. Go is the behaviour that the engine's frame
// loop drives; it is made on demand, and again after the scene is unloaded (its tweens go with it).
// A tween waits out its delay, then reads its start values, eases to the end values, sets them exactly at the
// end and calls its onComplete once. It never completes inside Go.to.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go _instance;

	List<Tween> _tweens = new List<Tween>();

	static Go instance
	{
		get
		{
			if (!_instance) _instance = new GameObject("Go").AddComponent<Go>();
			return _instance;
		}
	}

	public static Tween to(object target, float duration, TweenConfig config)
	{
		Tween tween = new Tween(target, duration, config);
		instance._tweens.Add(tween);
		return tween;
	}

	void Update()
	{
		foreach (Tween tween in _tweens.ToArray())
		{
			if (tween.Update(Time.smoothDeltaTime)) _tweens.Remove(tween);
		}
	}
}

public enum EaseType
{
	Linear,
	SineInOut,
	ExpoOut,
	BackIn,
	BackOut
}

public class TweenConfig
{
	internal List<TweenProperty> _properties = new List<TweenProperty>();
	internal float _delay;
	internal EaseType _easeType = EaseType.Linear;
	internal Action<AbstractTween> _onComplete;

	// A relative end value is added to the start value
	public TweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		_properties.Add(new TweenProperty { name = propertyName, endValue = endValue, isRelative = isRelative });
		return this;
	}

	public TweenConfig setDelay(float delay)
	{
		_delay = delay;
		return this;
	}

	public TweenConfig setEaseType(EaseType easeType)
	{
		_easeType = easeType;
		return this;
	}

	public TweenConfig onComplete(Action<AbstractTween> onComplete)
	{
		_onComplete = onComplete;
		return this;
	}
}

internal class TweenProperty
{
	public string name;
	public float endValue;
	public bool isRelative;
}

public abstract class AbstractTween
{
}

public class Tween : AbstractTween
{
	const float BACK_OVERSHOOT = 1.70158f;

	object _target;
	float _duration;
	TweenConfig _config;
	float _elapsed;
	PropertyInfo[] _infos;
	float[] _startValues;

	internal Tween(object target, float duration, TweenConfig config)
	{
		_target = target;
		_duration = duration;
		_config = config;
	}

	public object target { get { return _target; } }

	// Advances the tween; true once it is complete
	internal bool Update(float time)
	{
		_elapsed += time;
		if (_elapsed < _config._delay) return false;

		int count = _config._properties.Count;
		if (_infos == null)
		{
			_infos = new PropertyInfo[count];
			_startValues = new float[count];
			for (int i = 0; i < count; i++)
			{
				_infos[i] = _target.GetType().GetProperty(_config._properties[i].name);
				_startValues[i] = (float)_infos[i].GetValue(_target);
			}
		}

		float progress = _duration > 0 ? Mathf.Clamp01((_elapsed - _config._delay) / _duration) : 1;
		bool isComplete = progress >= 1;
		for (int i = 0; i < count; i++)
		{
			TweenProperty property = _config._properties[i];
			float endValue = property.isRelative ? _startValues[i] + property.endValue : property.endValue;
			_infos[i].SetValue(_target, isComplete ? endValue : _startValues[i] + (endValue - _startValues[i]) * Ease(_config._easeType, progress));
		}

		if (isComplete && _config._onComplete != null) _config._onComplete(this);
		return isComplete;
	}

	static float Ease(EaseType easeType, float t)
	{
		switch (easeType)
		{
			case EaseType.SineInOut:
				return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
			case EaseType.ExpoOut:
				return 1 - Mathf.Pow(2, -10 * t);
			case EaseType.BackIn:
				return t * t * ((BACK_OVERSHOOT + 1) * t - BACK_OVERSHOOT);
			case EaseType.BackOut:
				t -= 1;
				return t * t * ((BACK_OVERSHOOT + 1) * t + BACK_OVERSHOOT) + 1;
			default:
				return t;
		}
	}
}
