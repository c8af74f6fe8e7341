// Stand-in for the Unity engine: the host's player loop (one call runs a frame), time, input,
// screen, cursor, player prefs, log, resources, coroutines' yield instructions and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Host side: runs frames as Unity's player loop does, and resets the world for tests.</summary>
	public static class Loop
	{
		public static readonly List<string> log = new List<string>();
		public static readonly List<Exception> errors = new List<Exception>();
		internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>A frame: scene load, Start, FixedUpdate and physics, Update, Invoke and coroutines, LateUpdate, OnGUI, destroys.</summary>
		public static void Frame()
		{
			if (SceneManager.pending != null) SceneManager.load();
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			foreach (var m in behaviours().OfType<MonoBehaviour>().ToArray())
				if (!m.started && !m.doomed && m.gameObject.activeInHierarchy) { m.started = true; send(m, "Start"); }
			each("FixedUpdate");
			Physics.step();
			each("Update");
			foreach (var m in behaviours().OfType<MonoBehaviour>().ToArray())
			{
				foreach (var i in m.invokes.ToArray())
				{
					if (i.at > Time.time || !m.invokes.Remove(i)) continue;
					if (i.rate >= 0) m.invokes.Add((i.name, i.at + Math.Max(i.rate, Time.deltaTime), i.rate));
					send(m, i.name);
				}
				foreach (var c in m.routines.ToArray()) if (!c.done && c.frame != Time.frameCount && ready(c)) step(c);
				m.routines.RemoveAll(c => c.done);
			}
			each("LateUpdate");
			GUI.drawn.Clear();
			// Unity calls OnGUI several times a frame, for layout, repaint and each input event;
			// here it runs once, with a keyDown event for one key pressed this frame, or else a
			// Repaint.
			Event.current = Input.keyDown();
			each("OnGUI");
			foreach (var d in destroys.ToArray())
				if (d.at <= Time.time && destroys.Remove(d)) destroy(d.obj);
			Input.endFrame();
		}

		public static void Run(float seconds)
		{
			float end = Time.time + seconds - 1e-4f;
			while (Time.time < end) Frame();
		}

		/// <summary>Runs frames until the condition holds or maxSeconds of game time pass.</summary>
		public static bool RunUntil(Func<bool> condition, float maxSeconds = 30)
		{
			float end = Time.time + maxSeconds;
			while (!condition() && Time.time < end) Frame();
			return condition();
		}

		public static void Reset()
		{
			foreach (var g in GameObject.all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			GameObject.all.Clear();
			destroys.Clear(); log.Clear(); errors.Clear(); GUI.drawn.Clear();
			Time.time = Time.timeSinceLevelLoad = 0;
			Input.reset(); PlayerPrefs.DeleteAll(); Screen.reset(); Cursor.reset(); Physics.reset();
			AudioSource.playedAtPoint.Clear();
			SceneManager.reset();
		}

		static IEnumerable<Behaviour> behaviours() =>
			GameObject.scene().SelectMany(g => g.components.ToArray()).OfType<Behaviour>().Where(b => b.enabled && b.awoken && !b.destroyed);

		static void each(string message)
		{
			foreach (var b in behaviours()) if (b.gameObject.activeInHierarchy) send(b, message);
		}

		internal static MethodInfo find(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out var m)) return m;
			for (var k = t; k != null && m == null; k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
			return methods[(t, name)] = m;
		}

		/// <summary>Calls a message by name; an exception is logged and kept, as Unity logs it and goes on.</summary>
		internal static object send(Component c, string name, params object[] args)
		{
			var m = find(c.GetType(), name);
			if (m == null) return null;
			try
			{
				return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				errors.Add(e.InnerException);
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		static bool ready(Coroutine c) => c.wait switch
		{
			WaitForSeconds _ => Time.time >= c.resumeAt,
			AsyncOperation a => a.wait(),
			CustomYieldInstruction y => !y.keepWaiting,
			Coroutine k => k.done,
			_ => true
		};

		internal static void step(Coroutine c)
		{
			c.frame = Time.frameCount;
			try
			{
				while (c.stack.Count > 0)
				{
					var top = c.stack.Peek();
					if (!top.MoveNext()) { c.stack.Pop(); continue; }
					if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
					c.wait = top.Current;
					if (c.wait is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e)
			{
				errors.Add(e);
				Debug.LogError(e);
			}
			c.done = true;
		}

		internal static void disable(Behaviour b)
		{
			send(b, "OnDisable");
			(b as MonoBehaviour)?.StopAllCoroutines();
		}

		internal static void destroy(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) go.becameInactive();
				// Destroyed counts as inactive, so its children and components get no second OnDisable.
				go.destroyed = true;
				foreach (var t in go.tf.children.ToArray()) destroy(t.gameObject);
				foreach (var c in go.components.ToArray()) destroy(c);
				go.tf._parent?.children.Remove(go.tf);
				GameObject.all.Remove(go);
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is Behaviour b && b.awoken && b.enabled && b.gameObject.activeInHierarchy) disable(b);
				if (c.awoken && c is Behaviour) send(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		/// <summary>One frame runs one physics step, so a frame lasts fixedDeltaTime.</summary>
		public static float deltaTime => fixedDeltaTime;
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// Only these keys exist, and their numbers differ from Unity's KeyCode values, so a key turned
	/// into an int does not match Unity's codes; Mouse0 and Mouse1 stay consecutive, as in Unity.
	/// </summary>
	public enum KeyCode { None, Return, C, S, W, LeftShift, Mouse0, Mouse1 }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		/// <summary>
		/// An axis the host never set reads 0, and a set axis returns exactly the value set, with
		/// no smoothing; Unity throws an ArgumentException for an axis that is not set up in its
		/// input settings.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

		/// <summary>Host side: press or release a key; down and up last until the end of the frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key)) down.Add(key);
			if (!pressed && held.Remove(key)) up.Add(key);
		}
		public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;

		internal static Event keyDown()
		{
			var k = down.FirstOrDefault(c => c < KeyCode.Mouse0);
			return new Event { type = k == KeyCode.None ? EventType.Repaint : EventType.keyDown, keyCode = k };
		}
		internal static void endFrame() { down.Clear(); up.Clear(); }
		internal static void reset() { held.Clear(); endFrame(); axes.Clear(); mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		public static int width, height;
		public static bool fullScreen;
		public static Resolution[] resolutions;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
		internal static void reset()
		{
			// The screen size and the resolution list are fixed values until the host calls
			// SetResolution; Unity reports the real display and its modes.
			SetResolution(1280, 720, false);
			resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
		}
		static Screen() { reset(); }
	}

	public enum CursorLockMode { None, Locked }
	public enum CursorMode { Auto }

	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
		/// <summary>What the last SetCursor set; null is the system cursor.</summary>
		public static Texture2D texture { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Cursor.texture = texture;
		internal static void reset() { lockState = CursorLockMode.None; visible = true; texture = null; }
	}

	public static class Application
	{
		public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		/// <summary>
		/// No browser opens; the URL is only logged, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Prefs live only in memory for the process, and Loop.Reset wipes them; Unity writes them
		/// to disk, so they last between runs.
		/// </summary>
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => prefs[key] = value;
		public static void DeleteAll() => prefs.Clear();
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			var s = message?.ToString() ?? "Null";
			Loop.log.Add(s);
			Console.WriteLine(s);
		}
		public static void LogError(object message) => Log("ERROR: " + message);
	}

	public static class Resources
	{
		/// <summary>Loads from the Resources folder beside the program; a PNG becomes a Texture2D.</summary>
		public static Object Load(string path)
		{
			// Only PNG files under a Resources folder next to the program are found, and each
			// becomes a Texture2D; any other asset type gives null, where Unity loads any asset in
			// its Resources folders.
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			if (!File.Exists(file)) return null;
			var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
			tex.LoadImage(File.ReadAllBytes(file));
			return tex;
		}
	}

	public class YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string method;
		internal object wait;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}
	public class AsyncOperation : YieldInstruction
	{
		internal System.Threading.Tasks.Task task;
		/// <summary>A frame that waits on a request lets it finish (up to 10 real seconds), so a reply's real latency takes no game time.</summary>
		internal bool wait() => task.Wait(TimeSpan.FromSeconds(10));
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		/// <summary>Raised when a scene loads; the host answers by building that scene's objects.</summary>
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		internal static string pending;

		/// <summary>The load happens at the start of the next frame, as in Unity.</summary>
		public static void LoadScene(string sceneName) => pending = sceneName;

		internal static void load()
		{
			var name = pending;
			pending = null;
			foreach (var g in GameObject.all.ToArray())
				if (!g.tf._parent && !g.keep && !g.asset) Loop.destroy(g);
			Time.timeSinceLevelLoad = 0;
			sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
		}

		internal static void reset() { sceneLoaded = null; pending = null; }
	}
}
