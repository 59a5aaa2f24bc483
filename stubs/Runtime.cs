// Stand-in for the Unity engine's player loop: the loaded scene, the life cycle (Awake, OnEnable,
// Start, Update, OnDisable), coroutines, frame time and scene switches. The start (host/) calls
// Frame() once a frame; it is not an engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Runtime
	{
		/// <summary>Where Debug.Log, print and the service stand-ins write their lines.</summary>
		public static TextWriter Out = Console.Out;
		public static float FrameStep = 0.02f;
		public static bool QuitRequested;
		public static int FrameCount;
		public static float Now;

		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static List<Action> later = new List<Action>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static bool loading;
		internal static string activeScene = "";
		internal static string pendingScene;
		internal static AsyncOperation pendingAsync;

		/// <summary>The loaded scene's objects.</summary>
		public static IEnumerable<GameObject> Objects { get { return scene.Where(g => !g.destroyed); } }

		/// <summary>Starts over: no scene, no frames, no routines (a new run of the program).</summary>
		public static void Reset()
		{
			foreach (var g in scene.ToList()) DestroyObject(g);
			scene.Clear(); routines.Clear(); later.Clear(); builders.Clear();
			QuitRequested = false; FrameCount = 0; Now = 0; activeScene = ""; pendingScene = null; pendingAsync = null;
			Input.Clear(); PlayerPrefs.Reload();
		}

		/// <summary>Registers the code that builds a scene under its name, for SceneManager.</summary>
		public static void RegisterScene(string sceneName, Action build) { builders[sceneName] = build; }

		/// <summary>Takes an object (a prefab) and its children out of the scene: nothing wakes or finds it.</summary>
		public static void KeepOutOfScene(GameObject go)
		{
			scene.Remove(go);
			foreach (var child in go.transform.children) KeepOutOfScene(child.gameObject);
		}

		internal static void Created(GameObject go) { scene.Add(go); }

		/// <summary>Runs the code after the current frame's updates (an event that arrives later).</summary>
		public static void Later(Action action) { later.Add(action); }

		internal static void LoadScene(string sceneName)
		{
			if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' is not registered");
			foreach (var g in scene.ToList()) DestroyObject(g);
			scene.Clear();
			activeScene = sceneName;
			pendingAsync = null;
			loading = true;
			try { builders[sceneName](); }
			finally { loading = false; }
			foreach (var g in scene.ToList()) if (g.activeInHierarchy) foreach (var mb in g.GetComponents<MonoBehaviour>()) Wake(mb);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (loading || mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			if (go.activeInHierarchy) ActivationChanged(go, true);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (loading) return;
			foreach (var mb in go.GetComponents<MonoBehaviour>())
			{
				if (nowActive) Wake(mb);
				else { StopAll(mb); if (mb.awoken && mb.enabled) Call(mb, "OnDisable"); }
			}
			foreach (var child in go.transform.children.ToList())
				if (child.gameObject.active) ActivationChanged(child.gameObject, nowActive);
		}

		internal static void DestroyObject(GameObject go)
		{
			if (go.destroyed) return;
			foreach (var child in go.transform.children.ToList()) DestroyObject(child.gameObject);
			foreach (var c in go.components) { if (c is MonoBehaviour mb) StopAll(mb); c.destroyed = true; }
			go.destroyed = true;
			scene.Remove(go);
		}

		internal static void StopAll(Component owner)
		{
			foreach (var r in routines) if (r.owner == owner) r.done = true;
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static void Call(MonoBehaviour mb, string method)
		{
			var key = (mb.GetType(), method);
			if (!methods.TryGetValue(key, out var m))
			{
				for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				methods[key] = m;
			}
			if (m == null) return;
			try { m.Invoke(mb, null); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		/// <summary>An exception in a script is logged and the frame goes on, as in the engine.</summary>
		public static void Report(Exception e)
		{
			string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
			Debug.Log("[exception] " + e.GetType().Name + ": " + e.Message + " " + at);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine };
			Step(c);
			if (!c.done) routines.Add(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.waitUntil = -1; c.waitFor = null; c.resumeFrame = FrameCount + 1;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more) { c.done = true; return; }
			object y = c.routine.Current;
			if (y is WaitForSeconds w) c.waitUntil = Now + w.seconds;
			else if (y is Coroutine inner && !inner.done) c.waitFor = inner;
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitFor != null) return c.waitFor.done;
			if (FrameCount < c.resumeFrame) return false;
			return c.waitUntil < 0 || Now >= c.waitUntil - 0.0001f;
		}

		/// <summary>One frame: Start for what is new, Update for every active behaviour, the
		/// coroutines that are due, the events that arrived, then a scene switch if one was asked.</summary>
		public static void Frame()
		{
			FrameCount++;
			Now += FrameStep;
			var live = Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList();
			foreach (var mb in live)
				if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) { mb.started = true; Call(mb, "Start"); }
			foreach (var mb in live)
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Call(mb, "Update");
			foreach (var c in routines.ToList())
				if (!c.done && Ready(c)) Step(c);
			routines.RemoveAll(c => c.done);
			var due = later; later = new List<Action>();
			foreach (var a in due)
				try { a(); }
				catch (Exception e) { Report(e); }
			Input.Clear();
			if (pendingAsync != null)
			{
				if (pendingAsync.progress < 0.9f) pendingAsync.progress = 0.9f;
				else if (pendingAsync.allowSceneActivation) { pendingScene = pendingAsync.sceneName; pendingAsync.progress = 1f; pendingAsync.isDone = true; pendingAsync = null; }
			}
			if (pendingScene != null) { string next = pendingScene; pendingScene = null; LoadScene(next); }
		}

		/// <summary>Loads the first scene, as the player does at launch.</summary>
		public static void Boot(string sceneName) { LoadScene(sceneName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal float waitUntil = -1;
		internal Coroutine waitFor;
		internal int resumeFrame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
