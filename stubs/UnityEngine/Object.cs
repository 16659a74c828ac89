// Stand-in for Unity's engine: objects, components and game objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		internal bool _destroyed;

		public static implicit operator bool(Object o)
		{
			return o != null && !o._destroyed;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(routine);
		}
	}

	public sealed class GameObject : Object
	{
		readonly List<Component> _components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : Component
		{
			T component = (T)Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			// Unlike Unity, where a component's name is its game object's name, this stub copies
			// the name once, so later renames don't carry over.
			component.name = name;
			_components.Add(component);
			Engine.Register(component);
			return component;
		}
	}
}
