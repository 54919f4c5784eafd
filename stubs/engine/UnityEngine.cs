// Stand-in for the Unity engine: a plain host that lets the app's scripts run outside it.
// Only the members that the scripts, the other stand-ins and the start (example/) call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		// Like the engine: only components of active objects are found.
		public static T FindObjectOfType<T>() where T : Object
		{
			return GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
		}

		// Frees nothing: the garbage collector takes what is no longer referenced.
		public static void Destroy(Object obj)
		{
		}
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public string tag;
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
		}

		public void SetActive(bool value)
		{
			// Only sets the flag; unlike Unity, no OnEnable or OnDisable runs on the object's
			// scripts.
			activeSelf = value;
		}

		public Component AddComponent(Type type)
		{
			// No Awake or OnEnable runs here, unlike Unity, which calls them on a script added to
			// an active object.
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			component.name = name;
			components.Add(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag no object has gives null, as does an undefined tag, which Unity rejects with
			// an exception.
			return all.FirstOrDefault(g => g.activeSelf && g.tag == tag);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine to its end at once: a yielded WWW is already complete, a yielded routine runs too.
		public void StartCoroutine(IEnumerator routine)
		{
			while (routine.MoveNext())
			{
				if (routine.Current is IEnumerator inner)
					StartCoroutine(inner);
			}
		}
	}

	public class Animator : Behaviour
	{
		public string state { get; private set; }

		public void Play(string stateName)
		{
			state = stateName;
		}
	}

	public enum TextureFormat { RGB24 }

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		internal byte[] pixels;   // RGBA, 4 bytes a pixel, row by row

		public Texture2D(int width, int height)
		{
			set_pixels(width, height, new byte[width * height * 4]);
		}

		/// <summary>
		/// Format and mipmap are ignored and pixels stay RGBA, unlike Unity, which stores the given
		/// format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		internal void set_pixels(int new_width, int new_height, byte[] new_pixels)
		{
			width = new_width;
			height = new_height;
			pixels = new_pixels;
		}

		// PNG or JPEG bytes into this texture, which takes the image's size.
		internal void load(byte[] data)
		{
			ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			set_pixels(image.Width, image.Height, image.Data);
		}

		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// rect and pivot are ignored and only the texture is kept, unlike Unity, which cuts
			// the sprite to rect.
			return new Sprite { texture = texture };
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	// Kept in a file under Application.persistentDataPath, so they outlive the program.
	public static class PlayerPrefs
	{
		static string file => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static Dictionary<string, string> load()
		{
			return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
		}

		public static bool HasKey(string key)
		{
			return load().ContainsKey(key);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return load().TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Dictionary<string, string> prefs = load();
			prefs[key] = value;
			// Writes the file at every change, while Unity keeps changes in memory until Save or
			// quitting.
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		public static void DeleteKey(string key)
		{
			Dictionary<string, string> prefs = load();
			prefs.Remove(key);
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string data_path = "persistent";

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string persistentDataPath
		{
			get { return Directory.CreateDirectory(data_path).FullName; }
			set { data_path = value; }
		}

		// The host ends when this is raised.
		public static event Action quitting;

		public static void OpenURL(string url)
		{
			Console.WriteLine("Open URL: " + url);
		}

		public static void Quit()
		{
			quitting?.Invoke();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Error.WriteLine(message);
		}
	}

	public static class Mathf
	{
		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}
	}

	public enum ScreenOrientation { Portrait, AutoRotation }

	public static class Screen
	{
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToLandscapeLeft { get; set; }
		public static bool autorotateToLandscapeRight { get; set; }
	}

	public enum KeyCode { None, Escape }

	public class LocationService
	{
		public bool isEnabledByUser { get; set; } = true;
	}

	public static class Input
	{
		// The key the host lets go of in this frame.
		public static KeyCode key_up { get; set; }

		public static LocationService location { get; } = new LocationService();

		public static bool GetKeyUp(KeyCode key)
		{
			return key != KeyCode.None && key == key_up;
		}
	}

	public enum AndroidActivityIndicatorStyle { DarkLarge, Small }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
		{
		}

		public static void StartActivityIndicator()
		{
		}

		public static void StopActivityIndicator()
		{
		}
	}

	// Android's bridge: records the calls made on an object; startActivity prints the intent it is handed.
	public class AndroidJavaObject
	{
		protected readonly string class_name;
		readonly List<string> calls = new List<string>();

		public AndroidJavaObject(string className, params object[] args)
		{
			class_name = className;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Call(methodName, args);
			// Gives this object back for any T it is, else the default, unlike Unity, which
			// returns the Java method's result.
			return this is T self ? self : default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			calls.Add(methodName + "(" + string.Join(", ", args) + ")");
			if (methodName == "startActivity")
				Console.WriteLine("startActivity: " + args[0]);
		}

		public override string ToString()
		{
			return class_name + " " + string.Join(" ", calls);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public T GetStatic<T>(string fieldName)
		{
			string field = class_name + "." + fieldName;
			return typeof(T) == typeof(string) ? (T)(object)field : (T)(object)new AndroidJavaObject(field);
		}
	}
}

namespace UnityEngine.Networking
{
	// The scripts import this namespace; nothing in it is called.
	class namespace_marker
	{
	}
}
