// Stand-in for the rest of the Unity engine the game calls: maths types, Random, Debug, Application,
// PlayerPrefs (a file in the save folder), Resources (registered prefabs, files beside the build), audio,
// Animator, Camera, CanvasGroup, SystemInfo, Handheld and WWWForm.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		/// <summary>
		/// This is exact equality. Unity's Vector2 == counts two vectors as equal when their
		/// difference is within a tiny epsilon.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector2 v && v == this; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }

		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
		{
			float dx = target.x - current.x, dy = target.y - current.y, d = (float)Math.Sqrt(dx * dx + dy * dy);
			if (d <= maxDistanceDelta || d == 0) return target;
			return new Vector2(current.x + dx / d * maxDistanceDelta, current.y + dy / d * maxDistanceDelta);
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
		public static Color red { get { return new Color(1, 0, 0); } }
		public override string ToString() { return string.Format("RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
	}

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		/// <summary>
		/// This truncates without clamping, so 0.5 gives 127 here. Unity clamps each value to 0..1
		/// and rounds, giving 128.
		/// </summary>
		public static implicit operator Color32(Color c) { return new Color32((byte)(c.r * 255), (byte)(c.g * 255), (byte)(c.b * 255), (byte)(c.a * 255)); }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		public static void InitState(int seed) { rng = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static int errorCount;
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { errorCount++; Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { errorCount++; Console.Error.WriteLine("Exception: " + e); }
	}

	public enum SystemLanguage { English, Japanese }

	public static class Application
	{
		// The save folder: the GAME_SAVE_DIR environment variable, else a folder beside the build.
		public static string persistentDataPath
		{
			get { return Environment.GetEnvironmentVariable("GAME_SAVE_DIR") ?? Path.Combine(AppContext.BaseDirectory, "save"); }
		}
		public static int targetFrameRate;
		public static SystemLanguage systemLanguage
		{
			// Only Japanese is told apart, and every other UI language reads as English. Unity has
			// a separate value for each language.
			get { return System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja" ? SystemLanguage.Japanese : SystemLanguage.English; }
		}
		/// <summary>
		/// This only prints the URL, while Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		// The game's version, which Unity takes from the player settings: here the game assembly's.
		public static string version
		{
			get { return AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "Assembly-CSharp").GetName().Version.ToString(); }
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }
		/// <summary>
		/// The value is built from the machine and user names, unlike Unity's device-based id, so
		/// two users on one machine get different values.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	public static class Handheld
	{
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	// Kept in memory and written to PlayerPrefs.json in the save folder by Save, as Unity does on quit too.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return values;
			}
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		/// <summary>
		/// Ints and strings share one store here, so GetString on a key set by SetInt returns its
		/// digits. Unity keeps the types apart and returns the default instead.
		/// </summary>
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public class TextAsset : Object { public string text; }
	public class Sprite : Object { internal string path; }
	public class AudioClip : Object { }

	// Prefabs registered by path (by the host, as the editor would build them), and the files of the
	// Resources folder beside the build: .png files are Sprites, named by their file name; others TextAssets.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static void Register(string path, GameObject prefab)
		{
			prefab.asset = true;
			registered[path] = prefab;
			FrameLoop.Refresh(prefab);
		}

		public static Object Load(string path)
		{
			if (registered.TryGetValue(path, out var o)) return o;
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
			return file == null ? null : LoadFile(file);
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(Root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).OrderBy(f => f).Select(LoadFile).OfType<T>().ToArray();
		}

		static Object LoadFile(string file)
		{
			if (loaded.TryGetValue(file, out var o)) return o;
			string name = Path.GetFileNameWithoutExtension(file);
			o = file.EndsWith(".png") ? new Sprite { name = name, path = Path.ChangeExtension(Path.GetRelativePath(Root, file), null) } : (Object)new TextAsset { name = name, text = File.ReadAllText(file) };
			return loaded[file] = o;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop is called, whereas in Unity it turns false when a
		/// non-looping clip ends. volume and pitch are never used.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	// A clip, where the scene gives one: played each time the object is enabled, its end event calls
	// endEvent on the object's behaviours.
	public class Animator : MonoBehaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public float clipLength;
		public string endEvent;
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out var b) && b; }

		void OnEnable() { if (clipLength > 0) StartCoroutine(Play()); }
		IEnumerator Play()
		{
			yield return new WaitForSeconds(clipLength);
			foreach (var c in gameObject.components.OfType<MonoBehaviour>().ToArray()) FrameLoop.Call(c, endEvent);
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// This returns any Camera it finds, whereas Unity's main is the first enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }
	}

	public class CanvasGroup : Behaviour { public float alpha = 1f; }

	public class WWWForm
	{
		readonly List<string> fields = new List<string>();
		public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? "")); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
	}
}
