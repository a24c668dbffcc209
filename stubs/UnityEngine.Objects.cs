// Stand-in for the Unity engine's object model and player loop. Unity cannot run here, so this
// holds only the members that the game and its host call: objects, components, behaviours with
// Awake/Start/Update and coroutines, the transform hierarchy, and a frame loop that the host
// drives with PlayerLoop.Step(). Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		// Clones a game object with its components and children, as a prefab instance.
		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be cloned here, since any other Object throws on the cast, and
			// the clone keeps the original's name. Unity also takes a component and returns the
			// matching component of the cloned object, and it appends (Clone) to the name.
			GameObject clone = ((GameObject)original).Clone(null);
			clone.AwakeAll();
			return clone;
		}

		// Destroy is deferred to the end of the frame.
		public static void Destroy(Object obj)
		{
			if ((object)obj != null)
			{
				PlayerLoop.destroyQueue.Add(obj);
			}
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent(typeof(T)) as T;
		}

		internal virtual Component Copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		List<Coroutine> _coroutines = new List<Coroutine>();

		class Coroutine
		{
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public float resumeTime;
		}

		internal override Component Copy()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy();
			copy.awoken = copy.started = false;
			copy._coroutines = new List<Coroutine>();
			return copy;
		}

		// Runs at once up to the first yield, as in Unity.
		public void StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.stack.Push(routine);
			if (Advance(co))
			{
				_coroutines.Add(co);
			}
		}

		public void StartCoroutine(string methodName)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		// Steps the coroutine until it yields; false once it has ended.
		static bool Advance(Coroutine co)
		{
			while (co.stack.Count > 0)
			{
				IEnumerator e = co.stack.Peek();
				if (!e.MoveNext())
				{
					co.stack.Pop();
					continue;
				}
				if (e.Current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				WaitForSeconds wait = e.Current as WaitForSeconds;
				co.resumeTime = wait == null ? Time.time : Time.time + wait.seconds;
				return true;
			}
			return false;
		}

		internal void RunCoroutines()
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (Time.time >= co.resumeTime && !Advance(co))
				{
					_coroutines.Remove(co);
				}
			}
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Calls the named method, private ones too, if this behaviour has it.
		internal void Call(string methodName, object arg = null)
		{
			int argc = arg == null ? 0 : 1;
			var key = (GetType(), methodName, argc);
			if (!_methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == methodName && m.GetParameters().Length == argc)
						{
							method = m;
						}
					}
				}
				_methods[key] = method;
			}
			method?.Invoke(this, argc == 0 ? null : new object[] { arg });
		}

		internal void Wake()
		{
			if (!awoken && !destroyed && gameObject.activeInHierarchy)
			{
				awoken = true;
				Call("Awake");
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool _active = true;

		public Transform transform { get; private set; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour mb)
			{
				PlayerLoop.behaviours.Add(mb);
			}
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			(c as MonoBehaviour)?.Wake();
			return c;
		}

		public Component GetComponent(Type type)
		{
			return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public bool activeSelf
		{
			get { return _active; }
		}

		public bool activeInHierarchy
		{
			get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			_active = value;
			AwakeAll();
		}

		// Calls the named method, private ones too, on every component that has it.
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				(c as MonoBehaviour)?.Call(methodName, value);
			}
		}

		internal void AwakeAll()
		{
			foreach (Component c in components.ToArray())
			{
				(c as MonoBehaviour)?.Wake();
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.AwakeAll();
			}
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject go = new GameObject(name);
			go._active = _active;
			go.transform.parent = parent;
			go.transform.localPosition = transform.localPosition;
			go.transform.localScale = transform.localScale;
			go.transform.localRotation = transform.localRotation;
			foreach (Component c in components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				go.Attach(c.Copy());
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.Clone(go.transform);
			}
			return go;
		}

		internal void MarkDestroyed()
		{
			destroyed = true;
			foreach (Component c in components)
			{
				c.destroyed = true;
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.gameObject.MarkDestroyed();
			}
		}
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return _parent; }
			// Setting parent leaves localPosition, localScale and localRotation as they were, so
			// the world position shifts; Unity's parent setter keeps the world position instead.
			set
			{
				_parent?.children.Remove(this);
				_parent = value;
				_parent?.children.Add(this);
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string childName)
		{
			// Looks only at direct children, by exact name; Unity's Find also accepts a path of
			// names joined by slashes.
			return children.Find(c => c.name == childName);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}
	}

	// The frame loop: the host calls Step() once a frame.
	public static class PlayerLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();

		public static void Step()
		{
			Time.time += Time.deltaTime;
			MonoBehaviour[] frame = behaviours.ToArray();
			foreach (MonoBehaviour b in frame)
			{
				b.Wake();
				// Start is called here even when enabled is false; Unity calls Start only once the
				// script is enabled.
				if (b.awoken && !b.started && !b.destroyed && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					b.Call("Start");
				}
			}
			foreach (MonoBehaviour b in frame)
			{
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
				{
					b.Call("Update");
				}
			}
			foreach (MonoBehaviour b in frame)
			{
				// Coroutines keep running here while the object is inactive; Unity stops a
				// behaviour's coroutines when its game object is deactivated.
				if (!b.destroyed)
				{
					b.RunCoroutines();
				}
			}
			foreach (Object o in destroyQueue.ToArray())
			{
				if (o is GameObject go)
				{
					go.transform.parent = null;
					go.MarkDestroyed();
				}
				else if (o is Component c)
				{
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
			destroyQueue.Clear();
			behaviours.RemoveAll(b => b.destroyed);
		}

		// Forgets every object and restarts the clock, for tests.
		public static void Reset()
		{
			behaviours.Clear();
			destroyQueue.Clear();
			Time.time = 0;
		}
	}
}
