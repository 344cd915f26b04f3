/*
 * Stand-in for Unity's screen, time, input, camera, 2D rendering and 2D physics: a blank renderer
 * whose screenshots and read pixels are blank, sprites sized at 100 pixels a unit, and a raycast
 * that finds the collider under a point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum ScreenOrientation { Portrait = 1 }

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, OSXWebPlayer = 3, WindowsWebPlayer = 5, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Screen
	{
		/// <summary>
		/// A fixed 640 by 1136, where Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static ScreenOrientation orientation { get; set; }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = 20;
		public static string persistentDataPath { get; internal set; } = ".";
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		/// <summary>
		/// Fixed values, where Unity reports the running platform and the device's actual network
		/// state.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

		/// <summary>
		/// Prints the URL instead of opening it as Unity does.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }

		/// <summary>Writes a PNG of the (blank) screen into persistentDataPath at the end of the frame.</summary>
		public static void CaptureScreenshot(string filename)
		{
			Host.screenshots.Add(Path.Combine(persistentDataPath, filename));
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Derived from targetFrameRate, 1/20 s by default, where Unity measures the time the last
		/// frame took.
		/// </summary>
		public static float deltaTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 20); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static readonly List<Touch> pending = new List<Touch>();

		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get { return (Camera)GameObject.Find("Main Camera")?.GetComponent(typeof(Camera)); }
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2f * orthographicSize, p.z + v.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			return new Vector3((w.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (w.y - p.y) / (2f * orthographicSize) + 0.5f, w.z - p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z)); }

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 v = WorldToViewportPoint(w);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture2D : Object
	{
		public int width, height;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Takes the image's size from its PNG header; the pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		/// <summary>
		/// An empty body, so no screen pixels are copied, unlike Unity.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		public void Apply() { }

		/// <summary>A real PNG of the texture's size, its pixels blank (black).</summary>
		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
			}
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			Put(ihdr, 0, width); Put(ihdr, 4, height);
			ihdr[8] = 8; ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			Put(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head);
			s.Write(data);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in head.Skip(4).Concat(data))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			Put(tail, 0, (int)~crc);
			s.Write(tail);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get { return 100f; } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture.name };
		}
	}

	public class Renderer : Behaviour
	{
		public Bounds bounds
		{
			get
			{
				var sprite = (this as SpriteRenderer)?.sprite;
				Vector3 size = sprite == null ? Vector3.zero : new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0f);
				return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>A box around the renderer of its object, as an auto-sized BoxCollider2D.</summary>
	public class Collider2D : Behaviour
	{
		public Bounds bounds { get { return GetComponent<Renderer>().bounds; } }
	}

	public class BoxCollider2D : Collider2D { }

	public struct RaycastHit2D
	{
		public Collider2D collider;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			// The direction is ignored: this finds the last collider whose box holds the origin
			// point, where Unity casts a ray from the origin along the direction.
			var hit = Host.Colliders().LastOrDefault(c => c.bounds.Contains(new Vector3(origin.x, origin.y, c.bounds.center.z)));
			return new RaycastHit2D { collider = hit };
		}
	}
}
