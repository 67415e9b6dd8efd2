// Stand-in for the Unity engine's services and assets: Time, Input, Screen, Application, Resources,
// TextAsset, Sprite, AudioClip, textures (PNG handed on to BigGustave), Camera, the 2D physics and
// line components the game touches, CanvasGroup and the engine's enums. Nothing renders: a
// RenderTexture stays blank. The host sets the device's values (language, paths, input).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static bool held;
		static bool wasHeld;

		public static Vector3 mousePosition;
		public static bool multiTouchEnabled = true;

		public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;

		/// <summary>Host side: the key is released during the next frame.</summary>
		public static void ReleaseKey(KeyCode key) => keysUp.Add(key);

		/// <summary>Host side: the first mouse button is held (or not) at a screen position from the next frame.</summary>
		public static void SetMouse(bool isHeld, Vector3 position)
		{
			held = isHeld;
			mousePosition = position;
		}

		internal static void EndFrame()
		{
			keysUp.Clear();
			wasHeld = held;
		}

		internal static void Reset()
		{
			keysUp.Clear();
			held = wasHeld = false;
			mousePosition = Vector3.zero;
			multiTouchEnabled = true;
		}
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}

	/// <summary>The device's values; the host sets them.</summary>
	public static class Application
	{
		public static string identifier = "com.example.water";
		public static string productName = "Water";
		public static string version = "1.0";
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		static string dataPath;

		/// <summary>The app's own folder on the device; it exists from the moment it is set.</summary>
		public static string persistentDataPath
		{
			get => dataPath;
			set => Directory.CreateDirectory(dataPath = value);
		}
	}

	/// <summary>
	/// Loads from the Resources folder beside the program (src/Resources, copied there by the
	/// build): text assets by any extension, textures and sprites from PNG files. Prefabs are what
	/// the host registered under a path.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Host side: a prefab at a path.</summary>
		public static void Register(string path, Object asset) => registered[path] = asset;

		public static T Load<T>(string path) where T : Object
		{
			if (registered.TryGetValue(path, out Object asset))
				return asset as T ?? (asset as GameObject)?.GetComponent<T>() ?? (asset as Component)?.GetComponent<T>();
			if (cache.TryGetValue((path, typeof(T)), out Object cached) && cached != null)
				return (T)cached;
			Object loaded = null;
			string file = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(file);
			if (typeof(T) == typeof(TextAsset) && Directory.Exists(dir))
			{
				string found = Directory.GetFiles(dir, Path.GetFileName(file) + ".*").FirstOrDefault(f => !f.EndsWith(".png"));
				if (found != null)
					loaded = new TextAsset(File.ReadAllText(found)) { name = Path.GetFileName(path) };
			}
			else if ((typeof(T) == typeof(Texture2D) || typeof(T) == typeof(Sprite)) && File.Exists(file + ".png"))
			{
				Texture2D texture = new Texture2D(1, 1);
				texture.LoadImage(File.ReadAllBytes(file + ".png"));
				loaded = typeof(T) == typeof(Sprite) ? new Sprite() : texture;
			}
			if (loaded != null)
				cache[(path, typeof(T))] = loaded;
			return (T)loaded;
		}

		/// <summary>Drops the loaded assets; the next Load reads them again.</summary>
		public static void UnloadUnusedAssets() => cache.Clear();

		internal static void Reset()
		{
			registered.Clear();
			cache.Clear();
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public FilterMode filterMode;
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipChain = false)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public bool LoadImage(byte[] data)
		{
			Png png = Png.Open(data);
			width = png.Width;
			height = png.Height;
			pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Pixel p = png.GetPixel(x, height - 1 - y);
					pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			PngBuilder builder = PngBuilder.Create(width, height, true);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					builder.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, height - 1 - y);
				}
			return builder.Save();
		}

		/// <summary>Copies a block of RenderTexture.active into this texture at (destX, destY).</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height && dx < width && dy < height)
						pixels[dy * width + dx] = from.pixels[sy * from.width + sx];
				}
		}

		/// <summary>Uploads to the graphics card in Unity; there is none here, the pixels are already kept.</summary>
		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		/// <summary>What the camera drew: nothing renders here, so it stays blank.</summary>
		internal readonly Color32[] pixels;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		/// <summary>Screen pixels to world units for an orthographic camera centred on its position.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float unitsPerPixel = orthographicSize * 2 / Screen.height;
			return transform.position + new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, 0);
		}
	}

	/// <summary>No physics runs here: the body keeps what it is given, and its position is its object's.</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;

		public Vector2 position { get => transform.position; set => transform.position = value; }
	}

	public class BoxCollider2D : Component
	{
		public Vector2 size = Vector2.one;
	}

	public class LineRenderer : Component
	{
		readonly List<Vector3> positions = new List<Vector3>();
		public string sortingLayerName = "Default";
		public Color startColor = Color.white;
		public Color endColor = Color.white;

		public int positionCount
		{
			get => positions.Count;
			set
			{
				while (positions.Count > value)
					positions.RemoveAt(positions.Count - 1);
				while (positions.Count < value)
					positions.Add(Vector3.zero);
			}
		}

		public void SetPosition(int index, Vector3 position) => positions[index] = position;
		public Vector3 GetPosition(int index) => positions[index];
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1f;
	}

	public enum KeyCode
	{
		Escape
	}

	public enum SystemLanguage
	{
		ChineseSimplified,
		English,
		French,
		German,
		Japanese,
		Korean
	}

	public enum TextureFormat
	{
		ARGB32
	}

	public enum FilterMode
	{
		Point,
		Bilinear
	}
}
