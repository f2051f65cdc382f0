/*
 * A console host that builds the game's scene in code and drives it one fixed frame at a time from
 * typed commands. Main either builds the export scene and steps until the exporter logs that it is
 * done, or builds the game and passes each input line to Run. Run splits the line on spaces and
 * dispatches it to a command method, and any exception comes back as text. The command methods
 * share the scene and canvas roots that BuildGame fills in. They find objects by name, turn them
 * into screen points, and feed touches, clicks and drags to the game's input and UI handlers.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

/// The host: does Unity's part for the game's scripts (scene, frame loop, touches, UI events).
public static partial class Program
{
	/// <summary>
	/// Frames turns seconds into a step count as seconds * 30, so this length and that factor must
	/// stay equal.
	/// </summary>
	const float Dt = 1 / 30f;

	const string Help = @"Screen 1280x720, (0,0) bottom left; 30 frames a second.
wait S                     run S seconds
touch X Y S | touch NAME S hold a touch at a screen point, or where NAME is seen, for S seconds
click NAME                 pointer click on NAME
drag NAME X Y [TARGET]     drag NAME to X Y and drop it there, or on TARGET
call NAME METHOD [ARG...]  call a public method of a component on NAME, or a static one of class NAME
enemy X Z                  put another enemy on the field at (X, 0.7, Z)
show NAME                  NAME's state (active, position, screen point) and its components' fields";

	public static void Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "export")
		{
			BuildExport();
			bool done = false;
			// The loop below has no other exit, so the export runs until a log message equal to
			// "finished export" arrives.
			Application.logMessageReceived += (text, stack, type) => done |= text == "finished export";
			while (!done)
				Engine.Step(Dt);
			return;
		}
		BuildGame();
		Console.WriteLine("Tower defence host ready; type help for the commands.");
		string line;
		// ReadLine gives null at end of input, which ends the host.
		while ((line = Console.ReadLine()) != null)
		{
			var output = Run(line);
			if (output.Length > 0)
				Console.WriteLine(output);
		}
	}

	public static string Run(string line)
	{
		// Dropping empty entries lets repeated spaces pass, and a blank line returns "" so nothing
		// is printed.
		var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return "";
		try
		{
			switch (a[0])
			{
				case "wait":
					Frames(F(a[1]));
					return Now();
				case "touch":
					return Touch(a);
				case "click":
					return Click(a[1]);
				case "drag":
					return Drag(a);
				case "call":
					return Call(a);
				case "enemy":
					return Enemy(F(a[1]), F(a[2]));
				case "show":
					return Show(a[1]);
				case "help":
					return Help;
			}
			return "unknown command: " + a[0] + " (type help)";
		}
		catch (Exception e)
		{
			// A missing argument shows up as an index past the end of a. Reflection wraps a called
			// method's exception, so the inner one is shown when present.
			return e is IndexOutOfRangeException ? "missing argument (type help)" : "error: " + (e.InnerException ?? e).Message;
		}
	}

	public static GameObject Find(string name)
	{
		// FindObjectsOfType returns only active objects, so the scene tree is searched as well to
		// reach inactive ones.
		foreach (var t in Object.FindObjectsOfType<Transform>())
			if (t.name == name)
				return t.gameObject;
		return scene ? Search(scene, name) : null;
	}

	/// <summary>
	/// This is a depth-first walk in child order, and the first name match wins.
	/// </summary>
	static GameObject Search(Transform t, string name)
	{
		if (t.name == name)
			return t.gameObject;
		for (int i = 0; i < t.childCount; i++)
		{
			var found = Search(t.GetChild(i), name);
			if (found)
				return found;
		}
		return null;
	}

	static GameObject Need(string name)
	{
		return Find(name) ?? throw new ArgumentException("no object named " + name);
	}

	static float F(string s)
	{
		// The invariant culture makes "1.5" parse the same whatever the machine's locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	static void Frames(float seconds, Action each = null)
	{
		// For example, wait 0.5 gives 15 steps. The callback runs before each step, so a touch
		// position is set before the frame that reads it.
		for (int i = (int)Math.Round(seconds * 30); i > 0; i--)
		{
			each?.Invoke();
			Engine.Step(Dt);
		}
	}

	static string Now()
	{
		return "time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture);
	}

	/// A UI object's position is its screen point; a world object is seen by the main camera.
	static Vector3 ScreenPoint(GameObject go)
	{
		// UI objects sit at their screen point (see BuildGame), so any object under the canvas
		// uses its position as it stands.
		for (var t = go.transform; t; t = t.parent)
			if (t == canvas)
				return go.transform.position;
		// The collider's centre is used when there is one, so the point lands on the body rather
		// than the pivot. The depth is dropped.
		var c = go.GetComponent<Collider>();
		var p = Camera.main.WorldToScreenPoint(c ? c.bounds.center : go.transform.position);
		return new Vector3(p.x, p.y, 0);
	}

	static PointerEventData Pointer(Vector3 p)
	{
		return new PointerEventData(EventSystem.current) { position = p };
	}

	static string Touch(string[] a)
	{
		// Three words mean "touch NAME S" and four mean "touch X Y S". The seconds are always the
		// last word.
		var go = a.Length == 3 ? Need(a[1]) : null;
		var p = go ? ScreenPoint(go) : new Vector3(F(a[1]), F(a[2]), 0);
		Input.SetMouseButton(0, true);
		// The point is read again every frame, so a moving object is followed, and p keeps the
		// last point for the reply.
		Frames(F(a[a.Length - 1]), () => Input.mousePosition = p = go ? ScreenPoint(go) : p);
		Input.SetMouseButton(0, false);
		// One more step lets the game see the release.
		Engine.Step(Dt);
		return "touched " + p + ", " + Now();
	}

	static string Click(string name)
	{
		var go = Need(name);
		var pd = Pointer(ScreenPoint(go));
		// The handlers are called directly on the named object, with no raycast, so anything
		// covering it does not block the click.
		var handlers = go.GetComponents<IPointerClickHandler>();
		foreach (var h in handlers)
			h.OnPointerClick(pd);
		return "clicked " + name + " (" + handlers.Length + " handlers)";
	}

	/// Begin drag over the UI, move with the button held, then drop (before end drag, as Unity does).
	static string Drag(string[] a)
	{
		var go = Need(a[1]);
		var target = a.Length > 4 ? Need(a[4]) : null;
		var es = EventSystem.current;
		var pd = Pointer(ScreenPoint(go));
		Input.mousePosition = pd.position;
		Input.SetMouseButton(0, true);
		// InputManager counts a held button as a field touch only when the pointer is not over UI,
		// so the start of the drag is kept on the UI.
		es.PointerOverGameObject = true;
		foreach (var h in go.GetComponents<IBeginDragHandler>())
			h.OnBeginDrag(pd);
		var p = new Vector3(F(a[2]), F(a[3]), 0);
		pd.position = p;
		Input.mousePosition = p;
		// Without a TARGET the pointer counts as off the UI at the drop point during the next
		// step.
		es.PointerOverGameObject = target != null;
		foreach (var h in go.GetComponents<IDragHandler>())
			h.OnDrag(pd);
		// A frame with the button held at the new point passes before the drop.
		Engine.Step(Dt);
		if (target)
			foreach (var h in target.GetComponents<IDropHandler>())
				h.OnDrop(pd);
		foreach (var h in go.GetComponents<IEndDragHandler>())
			h.OnEndDrag(pd);
		Input.SetMouseButton(0, false);
		Engine.Step(Dt);
		es.PointerOverGameObject = false;
		return "dropped " + a[1] + (target ? " on " + a[4] : " at " + p);
	}

	static string Call(string[] a)
	{
		var args = a.Skip(3).ToArray();
		var go = Find(a[1]);
		// A found object offers all its components as targets. Otherwise a_1 must name a class in
		// the game's assembly, and only its static methods qualify.
		var targets = go ? go.GetComponents<Component>().Select(c => (c.GetType(), (object)c)).ToArray()
			: new[] { (typeof(GameManager).Assembly.GetType(a[1]) ?? throw new ArgumentException("no object or class named " + a[1]), (object)null) };
		foreach (var (type, obj) in targets)
			foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy))
			{
				var ps = m.GetParameters();
				// The first public method whose name matches and whose required and total
				// parameter counts admit the given arguments is invoked. For example, "call
				// GameManager StartLevel 2" turns "2" into an int.
				if (m.Name != a[2] || m.IsGenericMethodDefinition || obj == null && !m.IsStatic
					|| args.Length > ps.Length || args.Length < ps.Count(p => !p.IsOptional))
					continue;
				// Parameters not given take their declared default values.
				var r = m.Invoke(m.IsStatic ? null : obj, ps.Select((p, i) => i < args.Length ? Arg(args[i], p.ParameterType) : p.DefaultValue).ToArray());
				return m.ReturnType == typeof(void) ? "ok" : Val(r);
			}
		return "no method " + a[2] + " with " + args.Length + " arguments on " + a[1];
	}

	static object Arg(string s, Type t)
	{
		// Enum values match their names case-insensitively, and other types are converted from the
		// text in the invariant culture.
		return t.IsEnum ? Enum.Parse(t, s, true) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	static string Enemy(float x, float z)
	{
		// The lowest unused number is taken: with Enemy1 to Enemy3 found, the new one is Enemy4.
		int n = 1;
		while (Find("Enemy" + n))
			n++;
		// The new enemy is a copy of the first level-enemy template, placed under the scene root
		// at the enemies' height of 0.7.
		var e = Object.Instantiate(GameManager.Instance.LevelEnemies[0].gameObject, new Vector3(x, 0.7f, z), Quaternion.identity, scene);
		e.name = "Enemy" + n;
		return e.name + " at " + e.transform.position;
	}

	static string Show(string name)
	{
		var go = Need(name);
		var sb = new StringBuilder(go.name + ": activeSelf " + go.activeSelf + ", activeInHierarchy " + go.activeInHierarchy + ", position " + go.transform.position + ", screen " + ScreenPoint(go));
		foreach (var c in go.GetComponents<Component>())
		{
			sb.Append("\n ").Append(c.GetType().Name);
			foreach (var m in c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
			{
				var t = (m as FieldInfo)?.FieldType ?? (m as PropertyInfo)?.PropertyType;
				// Members declared on Object or Component are skipped, as are indexers and any
				// type that is not a value, a string or a Unity object.
				if (t == null || m.DeclaringType == typeof(Object) || m.DeclaringType == typeof(Component)
					|| !(t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
					|| m is PropertyInfo pi && pi.GetIndexParameters().Length > 0)
					continue;
				object v;
				// A getter that throws leaves that member out instead of ending the listing.
				try
				{
					v = m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c);
				}
				catch
				{
					continue;
				}
				sb.Append("\n  ").Append(m.Name).Append(" = ").Append(Val(v));
			}
		}
		return sb.ToString();
	}

	static string Val(object v)
	{
		// Unity objects print as their name, or "null" once destroyed. Sequences other than
		// strings print as bracketed lists, with Val applied to each item.
		if (v is Object o)
			return o ? o.name : "null";
		if (v is IEnumerable e && !(v is string))
			return "[" + string.Join(", ", e.Cast<object>().Select(Val)) + "]";
		return v == null ? "null" : string.Format(CultureInfo.InvariantCulture, "{0}", v);
	}
}
