/*
 * Stand-in for the rest of the Unity API the scripts call: PlayerPrefs (a file in the data folder),
 * Resources (src/Resources copied beside the program, case-insensitive), Debug, Animation clips
 * whose events call methods by name, Animator and AudioSource (state only), WWW over HttpClient,
 * Social, GUIText and the Android bridge classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
				values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}

		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

		public static void SetInt(string key, int value) { values[key] = value; }

		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static void SetString(string key, string value) { values[key] = value; }

		public static void DeleteAll() { values.Clear(); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static Dictionary<string, string> files;
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string Key(string path) { return path.Replace('\\', '/').Trim('/').ToLowerInvariant(); }

		static Dictionary<string, string> Files
		{
			get
			{
				if (files != null) return files;
				files = new Dictionary<string, string>();
				if (Directory.Exists(Root))
					foreach (string f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
					{
						string rel = Path.GetRelativePath(Root, f);
						files[Key(Path.ChangeExtension(rel, null))] = f;
					}
				return files;
			}
		}

		public static Object Load(string path)
		{
			string key = Key(path);
			if (loaded.TryGetValue(key, out Object o)) return o;
			if (!Files.TryGetValue(key, out string file)) return null;
			if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) o = LoadSprite(file);
			else o = new TextAsset { text = File.ReadAllText(file), name = Path.GetFileNameWithoutExtension(file) };
			return loaded[key] = o;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		/// <summary>A folder's sprites in index order, as the slices of a sheet.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string prefix = Key(path) + "/";
			return Files.Keys.Where(k => k.StartsWith(prefix) && k.IndexOf('/', prefix.Length) < 0)
				.OrderBy(k => int.TryParse(k.Substring(prefix.Length), out int n) ? n : int.MaxValue).ThenBy(k => k, StringComparer.Ordinal)
				.Select(k => Load(k) as T).Where(o => o != null).ToArray();
		}

		/// <summary>
		/// Does nothing here, while Unity frees assets no longer referenced and returns an
		/// AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static Sprite LoadSprite(string file)
		{
			var texture = new Texture2D(0, 0) { name = Path.GetFileNameWithoutExtension(file) };
			texture.LoadImage(File.ReadAllBytes(file));
			Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			s.name = Path.GetFileName(Path.GetDirectoryName(file)) + "/" + texture.name;
			return s;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	public sealed class AnimationClip : Object
	{
		public float length;
		internal readonly List<AnimationEvent> events = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt) { events.Add(evt); events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	/// <summary>Plays clips by name; each event calls its method on the object's components when reached.</summary>
	public sealed class Animation : Behaviour
	{
		public List<AnimationClip> clips = new List<AnimationClip>();
		public List<string> clipNames = new List<string>();
		[NonSerialized] AnimationClip playing;
		[NonSerialized] float time;
		[NonSerialized] int next;

		public void AddClip(AnimationClip clip, string newName) { clips.Add(clip); clipNames.Add(newName); }

		public bool isPlaying { get { return playing != null; } }

		public bool Play(string animation)
		{
			int i = clipNames.IndexOf(animation);
			if (i < 0 || !isActiveAndEnabled) return false;
			playing = clips[i]; time = 0f; next = 0;
			return true;
		}

		internal void Tick()
		{
			if (playing == null) return;
			AnimationClip clip = playing;
			time += Time.deltaTime;
			while (playing == clip && next < clip.events.Count && clip.events[next].time <= time + 1e-4f)
			{
				AnimationEvent e = clip.events[next++];
				gameObject.SendMessage(e.functionName, e.intParameter);
			}
			if (playing == clip && time >= clip.length) playing = null;
		}
	}

	public sealed class Animator : Behaviour
	{
		[NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();

		/// <summary>
		/// Only records the name, and no state machine reads it, unlike Unity, where a trigger
		/// drives the animator's transitions.
		/// </summary>
		public void SetTrigger(string name) { triggers.Add(name); }

		public void ResetTrigger(string name) { triggers.Remove(name); }
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute;
		public float volume = 1f, pitch = 1f;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }

		/// <summary>
		/// Only sets a flag: no sound plays, and isPlaying stays true, while in Unity it turns
		/// false once the clip finishes.
		/// </summary>
		public void Play() { playing = true; }
	}

	public sealed class GUIText : Behaviour { }

	/// <summary>An HTTP GET started at construction; isDone once the answer (or the failure) is in.</summary>
	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<HttpResponseMessage> request;
		string body, failure;

		public WWW(string url) { request = client.GetAsync(url); }

		public bool isDone
		{
			get
			{
				if (!request.IsCompleted) return false;
				if (body == null && failure == null)
				{
					if (request.IsFaulted) failure = request.Exception.GetBaseException().Message;
					else
					{
						HttpResponseMessage r = request.Result;
						body = r.Content.ReadAsStringAsync().Result;
						if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				return true;
			}
		}

		public string error { get { return isDone ? failure : null; } }

		public string text { get { return isDone ? body ?? string.Empty : string.Empty; } }
	}

	public static class Social
	{
		public static ISocialPlatform Active { get; set; }

		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}

	/// <summary>A Java object reached through JNI; only the classes that the scripts use are known.</summary>
	public class AndroidJavaObject
	{
		/// <summary>
		/// An empty body, so every Java call is dropped, while Unity invokes the Java method
		/// through JNI.
		/// </summary>
		public virtual void Call(string methodName, params object[] args) { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;

		public AndroidJavaClass(string className) { this.className = className; }

		public T GetStatic<T>(string fieldName)
		{
			// Only currentActivity is known, and it gives a new ShareActivity; any other field
			// throws here, where Unity reads the static field through JNI.
			if (fieldName == "currentActivity") return (T)(object)new ShareActivity();
			throw new InvalidOperationException(className + "." + fieldName + " is not known here");
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowLeaderboardUI();
	}
}
