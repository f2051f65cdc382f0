// Stand-in for Unity's Object, GameObject, Component, Behaviour and attributes: the null rule, the life cycle, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object x, Object y) => ReferenceEquals(x, y) || Dead(x) && Dead(y);
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => !Dead(o);
		public override string ToString() => Dead(this) ? "null" : name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object
		{
			var t = Root(original).transform;
			return Clone(original, null, true, t.position, t.rotation);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, default, default);

		static GameObject Root(Object o) => o as GameObject ?? ((Component)o).gameObject;

		static T Clone<T>(T original, Transform parent, bool world, Vector3 pos, Quaternion rot) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			var root = Copy(Root(original), map);
			foreach (var kv in map)
				(kv.Value as Component)?.Fill((Component)kv.Key, map);
			root.transform.Attach(parent);
			if (world)
			{
				root.transform.position = pos;
				root.transform.rotation = rot;
			}
			root.Refresh();
			return (T)map[original];
		}

		static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
		{
			// The copy keeps the source's name, unlike Unity, which adds "(Clone)" to the new
			// root's name.
			var c = new GameObject(g.name) { layer = g.layer, self = g.self, live = false };
			map[g] = c;
			map[g.transform] = c.transform;
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localRotation = g.transform.localRotation;
			foreach (var k in g.comps.Skip(1))
			{
				var n = k.CloneRaw();
				n.gameObject = c;
				c.comps.Add(n);
				map[k] = n;
			}
			foreach (var k in g.transform.kids)
				Copy(k.gameObject, map).transform.Attach(c.transform);
			return c;
		}

		public static void Destroy(Object obj, float t = 0)
		{
			if (obj is Transform)
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (obj)
				Engine.pending.Add((obj, Engine.t + t));
		}

		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.objects.Where(g => g.live).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		// self: activeSelf; live: activeInHierarchy as the components were last told.
		internal bool self = true, live;
		public int layer;
		public Transform transform { get; }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			// Every GameObject gets a RectTransform here, while in Unity a plain GameObject has a
			// plain Transform.
			transform = new RectTransform { gameObject = this };
			comps.Add(transform);
			Engine.objects.Add(this);
			live = true;
		}

		public bool activeSelf => self;
		public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (self == value)
				return;
			self = value;
			Refresh();
		}

		internal void Refresh()
		{
			if (destroyed)
				return;
			bool now = activeInHierarchy;
			if (now != live)
			{
				live = now;
				if (!now)
					foreach (var c in Engine.routines)
						if (c.owner.gameObject == this)
							c.done = true;
				foreach (var c in comps.ToArray())
					c.Sync();
			}
			foreach (var k in transform.kids.ToArray())
				k.gameObject.Refresh();
		}

		public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

		internal Component Add(Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t))
				return transform;
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (!comps.Any(r.m_Type0.IsInstanceOfType))
					Add(r.m_Type0);
			var c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			comps.Add(c);
			c.Sync();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps)
				if (c is T r)
					return r;
			return default;
		}

		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}

		void Collect<T>(List<T> l, bool all)
		{
			if (!all && !activeInHierarchy)
				return;
			l.AddRange(comps.OfType<T>());
			foreach (var k in transform.kids)
				k.gameObject.Collect(l, all);
		}

		public void SendMessage(string methodName)
		{
			// A name that no component has is silently ignored in this stub, whereas Unity's
			// SendMessage logs an error by default when nothing receives it.
			foreach (var m in comps.OfType<MonoBehaviour>().ToArray())
				m.Call(methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);

		// Brings the messages in line with the object's state.
		internal virtual void Sync() { }
		internal virtual void Gone() => destroyed = true;
		internal virtual Component CloneRaw() => (Component)MemberwiseClone();
		internal virtual void Fill(Component src, Dictionary<Object, Object> map) { }
	}

	public class Behaviour : Component
	{
		internal bool en = true;
		public bool enabled
		{
			get => en;
			set
			{
				if (en == value)
					return;
				en = value;
				Sync();
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
