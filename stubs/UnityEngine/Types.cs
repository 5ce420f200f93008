// Stand-in for the Unity engine's value types, input, time, storage, assets, physics and platform calls:
// only the members the game code calls. What the host is asked to do is recorded through Host.Log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		/// <summary>
		/// Only x and y are tested; Unity also checks z.
		/// </summary>
		public bool Contains(Vector3 p) { return Math.Abs(p.x - center.x) <= size.x / 2 && Math.Abs(p.y - center.y) <= size.y / 2; }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
	}

	public static class Mathf
	{
		public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static int Range(int min, int max) { return rng.Next(min, max); }
	}

	public static class Debug
	{
		public static void LogException(Exception e) { Console.Error.WriteLine(e); }
	}

	public static class Time
	{
		public static float time, unscaledTime, deltaTime, unscaledDeltaTime;
		public static int frameCount;

		internal static void Advance()
		{
			frameCount++;
			// Every frame lasts exactly 1/60 s, and scaled and unscaled time always move together.
			deltaTime = unscaledDeltaTime = 1f / 60;
			time += deltaTime;
			unscaledTime += deltaTime;
		}
	}

	public enum KeyCode { None, Escape, JoystickButton1 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool mouseDown, mouseUp;
		internal static KeyCode keyDown;
		internal static List<Touch> touches = new List<Touch>();

		internal static void Clear() { mouseDown = mouseUp = false; keyDown = KeyCode.None; touches.Clear(); }

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == keyDown; }
		public static string[] GetJoystickNames() { return Host.joysticks; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 1280 x 720 unless the host assigns other values.
		/// </summary>
		public static int width = 1280, height = 720;
	}

	public enum RuntimePlatform { Android }

	public static class Application
	{
		public static string version = "1.0";
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "startscreen-standin", "data");
		public static string temporaryCachePath = Path.Combine(Path.GetTempPath(), "startscreen-standin", "cache");

		public static void OpenURL(string url) { Host.Log("OpenURL " + url); }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Returns the machine name.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the life of the process; Save writes nothing, unlike
		/// Unity, which persists them.
		/// </summary>
		static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void Save() { }
	}

	public static class Resources
	{
		// Missing art: every asset is a blank placeholder named by its path.
		public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
		public static void UnloadUnusedAssets() { }
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size of a PNG; the pixels are not needed by anything here.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Host.Log("PlaySound " + clip.name); }
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		Dictionary<int, bool> bools = new Dictionary<int, bool>();

		/// <summary>
		/// string.GetHashCode is randomised per process on .NET Core, so ids differ between runs,
		/// unlike Unity's stable hash; within one run SetBool and GetBool still agree.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }
		/// <summary>
		/// Triggers are only logged; GetBool sees only what SetBool stored.
		/// </summary>
		public void SetTrigger(string name) { Host.Log("Animator " + gameObject.name + " " + name); }
		public void SetBool(int id, bool value) { bools[id] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(StringToHash(name), out v) && v; }
	}

	public class Canvas : Behaviour { }

	public class Collider : Component
	{
		public Bounds bounds;
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (GameObject root in Host.roots)
					foreach (Camera c in root.GetComponentsInChildren<Camera>())
						if (c.isActiveAndEnabled)
							return c;
				return null;
			}
		}

		// The ray starts at the screen point; Physics compares it with the colliders' screen bounds.
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, Vector3.forward); }
	}

	public static class Physics
	{
		/// <summary>
		/// maxDistance is ignored, and the hit is the first matching collider in hierarchy order,
		/// not the nearest.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			foreach (GameObject root in Host.roots)
			{
				foreach (Collider c in root.GetComponentsInChildren<Collider>())
				{
					if (c.gameObject.activeInHierarchy && (layerMask & 1 << c.gameObject.layer) != 0 && c.bounds.Contains(ray.origin))
					{
						hit.collider = c;
						return true;
					}
				}
			}
			return false;
		}
	}

	public class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		public string url, error;
		public byte[] bytes;
		public Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
		Task task;

		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://"))
			{
				try { bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
				catch (Exception e) { error = e.Message; }
				return;
			}
			task = Fetch();
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage r = await client.GetAsync(url))
				{
					foreach (var h in r.Headers)
						responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!r.IsSuccessStatusCode)
						error = (int)r.StatusCode + " " + r.ReasonPhrase;
					else
						bytes = await r.Content.ReadAsByteArrayAsync();
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone { get { return task == null || task.IsCompleted; } }
		public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected string className;
		/// <summary>
		/// No Java runs: Call only logs, Call&lt;T&gt; returns this object cast to T, and GetStatic
		/// makes a new object named after the field.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T GetStatic<T>(string fieldName) where T : AndroidJavaObject { return (T)new AndroidJavaObject(className + "." + fieldName); }
		public void Call(string methodName, params object[] args) { Host.Log("Android " + className + "." + methodName + "(" + string.Join(", ", args) + ")"); }
		public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject { Call(methodName, args); return (T)this; }
		public override string ToString() { return className; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Social
	{
		class Achievement : SocialPlatforms.IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
		}

		// The platform's record of each achievement's progress, kept in memory.
		public static Dictionary<string, double> reported = new Dictionary<string, double>();

		/// <summary>
		/// Always reports success to the callback, and LoadAchievements returns exactly what has
		/// been reported here.
		/// </summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Host.Log("ReportProgress " + achievementID + " " + progress);
			reported[achievementID] = progress;
			if (callback != null)
				callback(true);
		}

		public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback)
		{
			List<SocialPlatforms.IAchievement> list = new List<SocialPlatforms.IAchievement>();
			foreach (var pair in reported)
				list.Add(new Achievement { id = pair.Key, percentCompleted = pair.Value });
			callback(list.ToArray());
		}

		public static void ShowAchievementsUI() { Host.Log("ShowAchievementsUI"); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
	}
}
