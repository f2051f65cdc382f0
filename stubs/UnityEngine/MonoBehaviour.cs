// Stand-in for Unity's MonoBehaviour and coroutines: messages found by name, StartCoroutine/StopCoroutine, WaitForSeconds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		// on: OnEnable was sent and OnDisable not yet.
		internal bool awoken, on, started;

		internal static MethodInfo Find(Type t, string n)
		{
			if (cache.TryGetValue((t, n), out var m))
				return m;
			for (var b = t; m == null && b != typeof(MonoBehaviour); b = b.BaseType)
				m = b.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return cache[(t, n)] = m;
		}

		internal object Call(string n)
		{
			try
			{
				return Find(GetType(), n)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			catch (Exception x)
			{
				Debug.Exception(x);
				return null;
			}
		}

		internal override void Sync()
		{
			if (destroyed)
				return;
			if (gameObject.live && !awoken)
			{
				awoken = true;
				Call("Awake");
			}
			bool want = gameObject.live && en;
			if (want == on)
				return;
			on = want;
			Call(want ? "OnEnable" : "OnDisable");
		}

		internal override void Gone()
		{
			if (on)
			{
				on = false;
				Call("OnDisable");
			}
			if (awoken)
				Call("OnDestroy");
			foreach (var c in Engine.routines)
				if ((object)c.owner == this)
					c.done = true;
			destroyed = true;
		}

		internal override Component CloneRaw() => (Component)Activator.CreateInstance(GetType(), true);

		// Copies what Unity serializes; references into the copied hierarchy go to the copies.
		internal override void Fill(Component src, Dictionary<Object, Object> map)
		{
			en = ((Behaviour)src).en;
			for (var t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && (f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) == 0
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(this, Remap(f.GetValue(src), map));
		}

		/// <summary>
		/// Only Object references, arrays and generic lists are rebuilt, one level deep; any other
		/// reference value is shared with the source, whereas Unity's Instantiate deep-copies
		/// serializable plain classes.
		/// </summary>
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o)
				return map.TryGetValue(o, out var c) ? c : o;
			if (v is IList l && (v is Array || v.GetType().IsGenericType))
			{
				var n = v is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(v.GetType());
				for (int i = 0; i < l.Count; i++)
					if (n is Array)
						n[i] = Remap(l[i], map);
					else
						n.Add(Remap(l[i], map));
				return n;
			}
			return v;
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Run(null, () => routine);
		public Coroutine StartCoroutine(string methodName) => Run(methodName, () => (IEnumerator)Call(methodName));

		Coroutine Run(string n, Func<IEnumerator> make)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var e = make();
			if (e == null)
			{
				Debug.LogError("Coroutine '" + n + "' couldn't be started!");
				return null;
			}
			var c = new Coroutine { e = e, owner = this, name = n };
			Engine.routines.Add(c);
			c.Next();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in Engine.routines)
				if ((object)c.owner == this && c.name == methodName)
					c.done = true;
		}
	}

	public sealed class Coroutine
	{
		internal IEnumerator e;
		internal MonoBehaviour owner;
		internal string name;
		internal double until;
		internal int frame;
		internal bool done;

		internal void Next()
		{
			frame = Engine.frame;
			try
			{
				if (!e.MoveNext())
				{
					done = true;
					return;
				}
			}
			catch (Exception x)
			{
				Debug.Exception(x);
				done = true;
				return;
			}
			// Only WaitForSeconds sets a wait here, so a yielded Coroutine does not hold this one
			// until it finishes, as it does in Unity.
			until = e.Current is WaitForSeconds w ? Engine.t + w.seconds : 0;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
