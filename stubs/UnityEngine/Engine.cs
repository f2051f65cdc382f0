// Stand-in for Unity's player loop and services: Engine (the host's frame loop, scene loading, reset), Time, Input, Screen, Application, Debug, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<(Object o, double at)> pending = new List<(Object, double)>();
		internal static double t;
		internal static int frame;

		internal static T[] All<T>() => objects.Where(g => g.live).SelectMany(g => g.comps).OfType<T>().ToArray();

		public static void Step(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			t += deltaTime;
			frame++;
			var mbs = All<MonoBehaviour>();
			foreach (var m in mbs)
				if (m.on && !m.started)
				{
					m.started = true;
					m.Call("Start");
				}
			// Animators tick here before Update. Unity evaluates them after Update and its
			// coroutines, just before LateUpdate.
			foreach (var a in All<Animator>())
				a.Tick();
			foreach (var m in mbs)
				if (m.on && m.started)
					m.Call("Update");
			foreach (var c in routines.ToArray())
				if (!c.done && c.frame < frame && t >= c.until)
					c.Next();
			routines.RemoveAll(c => c.done);
			// Bodies move once per frame by deltaTime, after Update and coroutines. Unity steps
			// physics on a fixed timestep before Update.
			foreach (var r in All<Rigidbody>())
				r.Move(deltaTime);
			foreach (var m in mbs)
				if (m.on && m.started)
					m.Call("LateUpdate");
			var due = pending.FindAll(d => d.at <= t);
			pending.RemoveAll(d => d.at <= t);
			foreach (var d in due)
				Kill(d.o);
			foreach (var c in All<Camera>())
				c.Render();
		}

		static void Kill(Object o)
		{
			if (!o)
				return;
			if (o is GameObject g)
			{
				Wipe(g);
				g.transform.Attach(null);
			}
			else if (o is Component c)
			{
				c.Gone();
				c.gameObject.comps.Remove(c);
			}
			else
				o.destroyed = true;
		}

		static void Wipe(GameObject g)
		{
			foreach (var k in g.transform.kids.ToArray())
				Wipe(k.gameObject);
			foreach (var c in g.comps.ToArray())
				c.Gone();
			g.destroyed = true;
			objects.Remove(g);
		}

		/// New object with a T under parent; null public fields of stand-in types get a child of the field's name.
		public static T Load<T>(string name, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			var c = go.AddComponent<T>();
			foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				var ft = f.FieldType;
				if (f.GetValue(c) != null || f.IsNotSerialized || ft.IsAbstract || ft.Assembly != typeof(Engine).Assembly
					|| ft != typeof(GameObject) && !ft.IsSubclassOf(typeof(Component)))
					continue;
				var k = new GameObject(f.Name);
				k.transform.SetParent(go.transform, false);
				f.SetValue(c, ft == typeof(GameObject) ? k : typeof(Transform).IsAssignableFrom(ft) ? k.transform : k.Add(ft));
			}
			go.SetActive(true);
			return c;
		}

		public static void Reset()
		{
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.comps)
					c.destroyed = true;
			}
			objects.Clear();
			routines.Clear();
			pending.Clear();
			t = 0;
			frame = 0;
			Time.deltaTime = 0;
			Input.mousePosition = Vector3.zero;
			Array.Clear(Input.buttons);
			EventSystem.current.PointerOverGameObject = false;
			Physics.gravity = new Vector3(0, -9.81f, 0);
			Random.r = new System.Random();
			RenderTexture.active = null;
			PlayerPrefs.d = null;
			Unibill.Unibiller.Reset();
		}
	}

	public static class Time
	{
		public static float time => (float)Engine.t;
		public static float deltaTime { get; internal set; }
	}

	public static class Input
	{
		internal static readonly bool[] buttons = new bool[3];
		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int button) => buttons[button];
		public static void SetMouseButton(int button, bool down) => buttons[button] = down;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 here, while Unity reports the real screen or window size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		/// <summary>
		/// Settable here and fixed to a folder under local application data. In Unity it is
		/// read-only and chosen per platform.
		/// </summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "TowerDefence");
		internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
	}

	public static class Debug
	{
		public static void Log(object message) => Write(message, LogType.Log, "");
		public static void LogError(object message) => Write(message, LogType.Error, "");
		// As Unity does, an exception thrown by a script is logged and the frame goes on.
		internal static void Exception(System.Exception x) => Write(x.GetType().FullName + ": " + x.Message, LogType.Exception, x.StackTrace);

		static void Write(object message, LogType type, string stackTrace)
		{
			var s = message?.ToString() ?? "Null";
			Console.WriteLine(type == LogType.Exception ? s + "\n" + stackTrace : s);
			Application.Log(s, stackTrace, type);
		}
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> d;
		static string F => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, object> D => d ??= !File.Exists(F) ? new Dictionary<string, object>()
			: JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(F))
				.ToDictionary(p => p.Key, p => p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString());

		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) => D[key] = value;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => D[key] = value;

		public static void DeleteAll()
		{
			D.Clear();
			Save();
		}

		/// <summary>
		/// Nothing reaches the file except through Save or DeleteAll. Unity also writes prefs when
		/// the application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(F, JsonSerializer.Serialize(D));
		}
	}

	public static class Resources
	{
		// Every file under the output's Resources/ is a TextAsset, found by its path less the last extension.
		public static Object Load(string path)
		{
			var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (Directory.Exists(dir))
				foreach (var f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
					if (Path.ChangeExtension(Path.GetRelativePath(dir, f).Replace('\\', '/'), null) == path)
						return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) };
			return null;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
		/// <summary>
		/// Does nothing here. In Unity it frees unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
	}
}
