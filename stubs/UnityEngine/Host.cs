/*
 * Stand-in for the Unity player loop: the host side of the engine stand-in. It loads a scene that
 * the host builds in code, calls Awake, Start, Update, OnApplicationPause, OnApplicationQuit and
 * OnDestroy, runs coroutines and the fixed 1/20 s frame, copies objects for Instantiate, delivers
 * taps, UI clicks and dialog presses, and prints the screen as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<string[]> messages = new List<string[]>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<string> screenshots = new List<string>();
		static bool loading;
		static int counter;
		internal static int frame;

		/// <summary>Starts a new scene whose objects the host then builds; Awake waits for EndLoad.</summary>
		public static void BeginLoad(string dataPath)
		{
			objects.Clear(); components.Clear(); coroutines.Clear(); destroyQueue.Clear(); messages.Clear(); screenshots.Clear();
			frame = 0; Time.time = 0f; Input.touches.Clear(); Input.pending.Clear();
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = Path.GetFullPath(dataPath);
			PlayerPrefs.Load();
			loading = true;
		}

		/// <summary>Marks a built tree as a prefab asset: it gets no lifecycle calls.</summary>
		public static GameObject MakePrefab(GameObject root)
		{
			root.isAsset = true;
			foreach (Transform child in root.transform) MakePrefab(child.gameObject);
			return root;
		}

		/// <summary>Ends the scene's load: every active scene object's Awake, in scene order.</summary>
		public static void EndLoad()
		{
			loading = false;
			foreach (Component c in components.ToArray()) AwakeOne(c);
		}

		internal static void Register(GameObject go) { go.order = ++counter; objects.Add(go); }

		internal static void Added(Component c)
		{
			c.order = ++counter;
			components.Add(c);
			if (!loading) AwakeOne(c);
		}

		static void AwakeOne(Component c)
		{
			if (c is MonoBehaviour b && !b.awoken && !b.destroyed && !b.gameObject.isAsset && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake", null);
			}
		}

		internal static void AwakeTree(GameObject go)
		{
			if (loading || go.isAsset) return;
			foreach (Component c in go.components.ToArray()) AwakeOne(c);
			foreach (Transform child in go.transform) AwakeTree(child.gameObject);
		}

		/// <summary>Calls a message by name on one component, public or private, with or without its argument.</summary>
		internal static object Call(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return null;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator routine && c is MonoBehaviour b) StartCoroutine(b, routine);
				return result;
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			return null;
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		internal static void Report(Exception e)
		{
			string[] lines = e.ToString().Split('\n');
			// Only the first four lines of the exception are printed, while Unity logs the whole
			// exception with its stack trace.
			Console.WriteLine(string.Join("\n", lines.Take(4)));
		}

		internal static IEnumerable<Collider2D> Colliders()
		{
			return components.OfType<Collider2D>().Where(c => !c.destroyed && !c.gameObject.isAsset && c.isActiveAndEnabled);
		}

		internal static GameObject Find(string name)
		{
			return objects.FirstOrDefault(g => !g.destroyed && !g.isAsset && g.name == name && g.activeInHierarchy);
		}

		// ---------------------------------------------------------------- Instantiate

		internal static Object Clone(Object original, Vector3? position)
		{
			GameObject source = original is Component comp ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<Component>();
			GameObject copy = CopyTree(source, null, map, made);
			foreach (Component c in source.GetComponentsInTree()) CopyFields(c, map[c], map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			foreach (Component c in made) { c.order = ++counter; components.Add(c); }
			if (!loading) foreach (Component c in made) AwakeOne(c);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
		{
			var go = new GameObject(src.name, true) { active = src.active };
			Register(go);
			map[src] = go;
			foreach (Component c in src.components)
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
				made.Add(n);
			}
			if (parent != null) { go.transform.parentT = parent; parent.children.Add(go.transform); }
			foreach (Transform child in src.transform.children) CopyTree(child.gameObject, go.transform, map, made);
			return go;
		}

		internal static IEnumerable<Component> GetComponentsInTree(this GameObject go)
		{
			foreach (Component c in go.components) yield return c;
			foreach (Transform child in go.transform.children)
				foreach (Component c in child.gameObject.GetComponentsInTree()) yield return c;
		}

		static readonly object Skip = new object();

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Host).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.Name.Contains("k__BackingField")) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = CopyValue(f.GetValue(src), map);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(CopyValue(e, map));
				return copy;
			}
			if (v.GetType().IsSerializable && !(v is Delegate))
			{
				object copy = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, copy, map);
				return copy;
			}
			return Skip;
		}

		// ---------------------------------------------------------------- Destroy

		internal static void Destroy(Object obj)
		{
			if (obj == null || obj.pendingDestroy) return;
			obj.pendingDestroy = true;
			destroyQueue.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyNow(c);
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				// Only OnDestroy runs here, while Unity first calls OnDisable on a script that is
				// enabled on an active object.
				if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy", null);
				c.destroyed = true;
				if (!(c is Transform)) c.gameObject.components.Remove(c);
				foreach (Coroutine r in coroutines) if (ReferenceEquals(r.owner, c)) r.done = true;
			}
			else obj.destroyed = true;
		}

		// ---------------------------------------------------------------- Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines) if (c.routine == routine) c.done = true;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			// A coroutine stops here only when its owner is destroyed, while Unity also stops a
			// script's coroutines when its GameObject is deactivated.
			if (c.owner == null) { c.done = true; return; }
			c.endOfFrame = false; c.resumeTime = -1f; c.waitingFor = null; c.resumeFrame = int.MaxValue;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more) { Finish(c); return; }
			object y = c.routine.Current;
			if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
			else if (y is WaitForEndOfFrame) c.endOfFrame = true;
			else if (y is Coroutine other) Wait(c, other);
			else if (y is IEnumerator nested) Wait(c, StartCoroutine(c.owner, nested));
			else c.resumeFrame = frame + 1;
		}

		static void Wait(Coroutine c, Coroutine other)
		{
			if (other.done) { c.resumeFrame = frame; return; }
			c.waitingFor = other;
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in coroutines.ToArray()) if (w.waitingFor == c && !w.done) Step(w);
		}

		// ---------------------------------------------------------------- Frames

		/// <summary>Runs one frame of 1/targetFrameRate seconds.</summary>
		public static void Frame()
		{
			frame++;
			// Time advances by a fixed deltaTime each frame, so Time.time is the frame count times
			// deltaTime, while in Unity deltaTime follows the real length of each frame.
			Time.time = frame * Time.deltaTime;
			foreach (string[] m in messages.ToArray())
			{
				GameObject target = Find(m[0]);
				if (target != null) target.SendMessage(m[1], m[2]);
			}
			messages.Clear();
			Input.touches.Clear(); Input.touches.AddRange(Input.pending); Input.pending.Clear();

			Component[] now = components.Where(c => !c.destroyed && !c.gameObject.isAsset).ToArray();
			StartPending(now);
			foreach (Component c in now)
			{
				if (c.destroyed || !(c is Behaviour b) || !b.isActiveAndEnabled) continue;
				// Only Update is called here, while Unity also calls FixedUpdate and LateUpdate on
				// scripts that define them.
				if (c is MonoBehaviour mb) { if (mb.started) Call(mb, "Update", null); }
				else if (c is Animation anim) anim.Tick();
			}
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitingFor == null && !c.endOfFrame && (c.resumeFrame <= frame || (c.resumeTime >= 0 && Time.time >= c.resumeTime - 1e-4f)))
					Step(c);

			// Each requested path gets a new Texture2D of the screen's size encoded as PNG, not a
			// picture of the rendered frame as Unity's capture gives.
			foreach (string path in screenshots) File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
			screenshots.Clear();
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && c.endOfFrame) Step(c);
			// Queued destroys happen after end-of-frame coroutines here, so those coroutines still
			// see objects destroyed this frame, while Unity finishes destruction before rendering,
			// ahead of WaitForEndOfFrame.
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			coroutines.RemoveAll(c => c.done);
			if (frame % 200 == 0) components.RemoveAll(c => c.destroyed);
			Input.touches.Clear();
		}

		/// <summary>Start of each awoken active script that has not had it yet.</summary>
		static void StartPending(Component[] now)
		{
			foreach (Component c in now)
				if (c is MonoBehaviour b && b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					Call(b, "Start", null);
				}
		}

		/// <summary>Runs frames for the given game time.</summary>
		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / Time.deltaTime);
			for (int i = 0; i < n; i++) Frame();
		}

		// ---------------------------------------------------------------- Player actions

		/// <summary>A tap at a screen point (pixels, origin bottom-left), seen by Input for the next frame.</summary>
		public static void Tap(float x, float y)
		{
			Input.pending.Add(new Touch { position = new Vector2(x, y), phase = TouchPhase.Began });
		}

		static IEnumerable<Button> Buttons()
		{
			return components.OfType<Button>().Where(b => !b.destroyed && !b.gameObject.isAsset && b.isActiveAndEnabled).OrderBy(b => b.gameObject.order);
		}

		/// <summary>Clicks the active UI button of that name ("name#2" for the second of that name), in the next
		/// frame's updates as Unity's event system does: scripts created since the last frame get their Start first.</summary>
		public static string Click(string name)
		{
			StartPending(components.ToArray());
			if (DialogManager.Instance.IsOpen) return "a dialog is open";
			int k = 1, hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
			Button button = Buttons().Where(b => b.name == name).Skip(k - 1).FirstOrDefault();
			if (button == null) return "no button " + name;
			if (!button.interactable) return name + " is not pressable";
			button.onClick.Invoke();
			return null;
		}

		public static void Pause(bool paused)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>A message from native code, delivered at the start of the next frame.</summary>
		internal static void UnitySendMessage(string objectName, string method, string arg)
		{
			messages.Add(new[] { objectName, method, arg });
		}

		// ---------------------------------------------------------------- Screen

		static string Quote(string s) { return "\"" + s.Replace("\n", " / ") + "\""; }

		/// <summary>What the screen shows: the active UI's texts and buttons, the native dialog, the world's sprites.</summary>
		public static string Describe()
		{
			var sb = new StringBuilder("[screen]\n");
			foreach (GameObject root in objects.Where(g => !g.destroyed && !g.isAsset && g.transform.parentT == null && g.activeInHierarchy && g.GetComponent<Canvas>() != null))
			{
				var texts = new List<string>();
				var buttons = new List<string>();
				Walk(root, texts, buttons);
				sb.Append("  ").Append(root.name).Append(": ").Append(string.Join(" ", texts)).Append('\n');
				if (buttons.Count > 0) sb.Append("    buttons: ").Append(string.Join(" ", buttons)).Append('\n');
			}
			if (DialogManager.Instance.IsOpen) sb.Append("  dialog: ").Append(DialogManager.Instance.Describe()).Append('\n');
			var sprites = components.OfType<SpriteRenderer>().Where(r => !r.destroyed && !r.gameObject.isAsset && r.isActiveAndEnabled && r.sprite != null)
				.Select(r => { Vector3 p = Camera.main.WorldToScreenPoint(r.transform.position); return r.name + (r.sprite.name != r.name ? "<" + r.sprite.name + ">" : "") + " (" + (int)Math.Round(p.x) + "," + (int)Math.Round(p.y) + ")"; });
			sb.Append("  world: ").Append(string.Join(" ", sprites)).Append("\n[/screen]");
			return sb.ToString();
		}

		static void Walk(GameObject go, List<string> texts, List<string> buttons)
		{
			if (!go.active) return;
			var text = go.GetComponent<Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) texts.Add(Quote(text.text));
			var button = go.GetComponent<Button>();
			var image = go.GetComponent<Image>();
			if (button == null && image != null && image.enabled && !string.IsNullOrEmpty(image.sprite?.name)) texts.Add("<" + image.sprite.name + ">");
			if (button != null && button.enabled)
			{
				int k = Buttons().Where(b => b.name == go.name).TakeWhile(b => b != button).Count() + 1;
				Text label = go.GetComponentsInTree().OfType<Text>().FirstOrDefault(t => !string.IsNullOrEmpty(t.text));
				buttons.Add(go.name + (k > 1 ? "#" + k : "") + (button.interactable ? "" : "(off)") + (!string.IsNullOrEmpty(image?.sprite?.name) ? "<" + image.sprite.name + ">" : "") + (label != null ? "=" + Quote(label.text) : ""));
			}
			foreach (Transform child in go.transform.children) Walk(child.gameObject, texts, buttons);
		}
	}
}
