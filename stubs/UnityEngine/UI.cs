/*
 * Stand-in for Unity's UI: Canvas, Graphic, Text, Image, Button (onClick with the inspector's
 * persistent calls and runtime listeners) and LayoutElement. Nothing is drawn; the host prints
 * the active texts and buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	/// <summary>A call set in the inspector: a method by name on a target, with an optional argument.</summary>
	[Serializable]
	public sealed class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;
	}

	[Serializable]
	public class UnityEvent
	{
		public List<PersistentCall> persistentCalls = new List<PersistentCall>();
		[NonSerialized] List<UnityAction> listeners = new List<UnityAction>();

		/// <summary>Wires a handler as the scene's inspector does; copies of the object keep it.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
		}

		public void AddListener(UnityAction call) { listeners.Add(call); }

		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			foreach (PersistentCall p in persistentCalls.ToArray())
				if (p.target is Component c) Host.Call(c, p.methodName, p.argument);
			foreach (UnityAction a in listeners.ToArray())
			{
				try { a(); }
				catch (Exception e) { Host.Report(e); }
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class LayoutElement : Behaviour
	{
		public float preferredHeight;
	}
}
