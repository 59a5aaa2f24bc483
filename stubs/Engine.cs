// Stand-in for the rest of the Unity engine API that the scripts call: vectors and maths, time,
// random numbers, PlayerPrefs, Resources, input, application, logging, audio, animation and
// scene management. The game ships no art and the machine has no speaker: a sprite is a blank
// placeholder named after its path and an AudioSource plays nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
		public static float SqrMagnitude(Vector3 v) { return v.x * v.x + v.y * v.y + v.z * v.z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1) { }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
	}

	public static class Mathf
	{
		public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Time
	{
		/// <summary>
		/// In this stub every frame lasts exactly Runtime.FrameStep, while Unity's deltaTime is the
		/// real time the last frame took.
		/// </summary>
		public static float deltaTime { get { return Runtime.FrameStep; } }
		public static float time { get { return Runtime.Now; } }
	}

	public static class Random
	{
		static System.Random generator = new System.Random();
		public static void InitState(int seed) { generator = new System.Random(seed); }
		/// <summary>The maximum is excluded for integers.</summary>
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		/// <summary>
		/// NextDouble stays below 1, so this stub never returns max, while Unity's float Range
		/// includes max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
	}

	public static class Debug
	{
		public static void Log(object message) { Runtime.Out.WriteLine(message); }
	}

	public static class Application
	{
		/// <summary>
		/// Unity only lets persistentDataPath be read; here it can be set, and Shell points it at
		/// its data folder.
		/// </summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "tripeaks-data");
		public static void Quit() { Runtime.QuitRequested = true; Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
	}

	/// <summary>Kept in a plain text file under persistentDataPath, one key=value a line, written at each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, string>();
					if (File.Exists(loadedFrom))
						foreach (var line in File.ReadAllLines(loadedFrom))
						{
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		internal static void Reload() { values = null; }

		static void Set(string key, string value)
		{
			if (Values.TryGetValue(key, out var old) && old == value) return;
			Values[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	public static class Resources
	{
		/// <summary>A TextAsset from Resources/&lt;path&gt;.txt beside the program; a Sprite is a blank placeholder.</summary>
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
				return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
			}
			if (type == typeof(Sprite)) return new Sprite { name = path };
			return null;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		/// <summary>The start presses a key for the next frame.</summary>
		public static void Press(KeyCode key) { down.Add(key); }
		internal static void Clear() { down.Clear(); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// This stub always reports zero touches, while Unity counts the touches on the screen.
		/// </summary>
		public static int touchCount { get { return 0; } }
	}

	public class AudioSource : Behaviour
	{
		public bool mute;
		public bool isPlaying { get { return false; } }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder;
	}

	/// <summary>Records the triggers it is set; a trigger tied by the start to the method that its clip's
	/// event calls runs that method on the next frame, when the clip would reach the event.</summary>
	public class Animator : Behaviour
	{
		public readonly List<string> triggers = new List<string>();
		readonly Dictionary<string, Action<Animator>> clipEvents = new Dictionary<string, Action<Animator>>();

		public void TieClipEvent(string trigger, Action<Animator> call) { clipEvents[trigger] = call; }
		public void SetTrigger(string trigger)
		{
			triggers.Add(trigger);
			if (clipEvents.TryGetValue(trigger, out var call))
				Runtime.Later(() => { if (this && gameObject.activeInHierarchy) call(this); });
		}
		/// <summary>
		/// This stub ignores the parameter and value; Unity's Animator stores the integer for its
		/// state machine.
		/// </summary>
		public void SetInteger(string parameter, int value) { }
	}

	/// <summary>Plays for its clip's length.</summary>
	public class Animation : Behaviour
	{
		public float length = 0.5f;
		float until = -1;
		public bool isPlaying { get { return gameObject.activeInHierarchy && Runtime.Now < until; } }
		public bool Play() { until = Runtime.Now + length; return true; }
		public void Rewind() { if (isPlaying) until = Runtime.Now + length; }
	}

	public class Material : Object
	{
		public void SetColor(int nameID, Color color) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = Runtime.activeScene }; }
		/// <summary>Switches at the end of the frame; the old scene's objects are destroyed.</summary>
		public static void LoadScene(string sceneName) { Runtime.pendingScene = sceneName; Runtime.pendingAsync = null; }
		/// <summary>Holds at progress 0.9 until allowSceneActivation, then switches.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { sceneName = sceneName };
			Runtime.pendingAsync = op;
			return op;
		}
		/// <summary>
		/// This stub returns an operation that is already done and unloads nothing, while Unity
		/// unloads the scene over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName) { return new AsyncOperation { isDone = true, progress = 1 }; }
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
