/*
 * Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
 * Transform, RectTransform, Behaviour, MonoBehaviour, coroutines and their yield instructions).
 * Only the members the game's scripts call, plus what the host (Host.cs) needs to run them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool pendingDestroy;

		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null); }

		/// <summary>
		/// The rotation argument is ignored here, while Unity applies it to the copy.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, position); }

		public static void Destroy(Object obj) { Host.Destroy(obj); }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal int order;
		internal bool active = true;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool ui = Array.IndexOf(components, typeof(RectTransform)) >= 0;
			Attach(ui ? new RectTransform() : new Transform());
			Host.Register(this);
			foreach (Type t in components) if (t != typeof(RectTransform)) AddComponent(t);
		}

		internal GameObject(string name, bool bare) { this.name = name; }

		public Transform transform { get; internal set; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			// Activation here only runs Awake for scripts not yet awoken, while Unity also calls
			// OnEnable on activation and OnDisable on deactivation.
			if (value) Host.AwakeTree(this);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			if (c is Transform t)
			{
				int i = components.IndexOf(transform);
				if (i >= 0) components[i] = t; else components.Insert(0, t);
				if (transform != null) t.Adopt(transform);
				transform = t;
			}
			else components.Add(c);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Host.Added(c);
			return c;
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A message that no script receives is dropped silently here, while Unity's default
			// RequireReceiver option logs an error.
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Host.Call(c, methodName, value);
		}

		public static GameObject Find(string name) { return Host.Find(name); }
	}

	public class Component : Object
	{
		[NonSerialized] internal int order;

		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		internal void Adopt(Transform old)
		{
			parentT = old.parentT;
			children = old.children;
			foreach (Transform c in children) c.parentT = this;
			if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
			localPosition = old.localPosition;
			localScale = old.localScale;
		}

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) position = world;
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 lossyScale { get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); } }

		public Vector3 position
		{
			// The world position combines only the parent's position and scale here, while Unity
			// also applies the parent's rotation.
			get { return parentT == null ? localPosition : parentT.position + Vector3.Scale(parentT.lossyScale, localPosition); }
			set
			{
				if (parentT == null) { localPosition = value; return; }
				Vector3 s = parentT.lossyScale, d = value - parentT.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		/// <summary>
		/// The offset is added to localPosition, so a scaled parent scales the move, while Unity's
		/// Translate moves the world position along the object's own axes regardless of parent
		/// scale.
		/// </summary>
		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;

		public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }

		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutine(routine); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine waitingFor;
		internal Coroutine parent;
		internal bool done, endOfFrame;
		internal int resumeFrame;
		internal float resumeTime = -1f;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}
}
