// Stand-in for Unity's physics: axis-aligned box and sphere colliders, raycasts, overlap tests, layers and a plain Rigidbody.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public abstract Bounds bounds { get; }
		/// <summary>
		/// A ray that starts inside a collider hits it at distance 0 in both shapes, unlike Unity,
		/// where such a ray does not report that collider.
		/// </summary>
		internal abstract bool Hit(Ray r, out float d);
		internal abstract float Dist(Vector3 p);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		/// <summary>
		/// The box stays aligned with the world axes, ignoring the transform's rotation, unlike
		/// Unity's BoxCollider, which turns with its transform.
		/// </summary>
		public override Bounds bounds => new Bounds(transform.position + center, size);

		internal override bool Hit(Ray r, out float d)
		{
			var b = bounds;
			float lo = 0, hi = float.MaxValue;
			d = 0;
			for (int i = 0; i < 3; i++)
			{
				float o = r.origin[i], v = r.direction[i], mn = b.min[i], mx = b.max[i];
				if (Math.Abs(v) < 1e-8f)
				{
					if (o < mn || o > mx)
						return false;
					continue;
				}
				float a = (mn - o) / v, c = (mx - o) / v;
				lo = Math.Max(lo, Math.Min(a, c));
				hi = Math.Min(hi, Math.Max(a, c));
			}
			d = lo;
			return lo <= hi;
		}

		internal override float Dist(Vector3 p)
		{
			var b = bounds;
			var q = new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
			return Vector3.Distance(p, q);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public override Bounds bounds => new Bounds(transform.position + center, Vector3.one * (2 * radius));

		internal override bool Hit(Ray r, out float d)
		{
			var oc = r.origin - (transform.position + center);
			float b = Vector3.Dot(oc, r.direction), c = Vector3.Dot(oc, oc) - radius * radius, disc = b * b - c;
			d = c <= 0 ? 0 : -b - Mathf.Sqrt(Math.Max(disc, 0));
			return c <= 0 || disc >= 0 && d >= 0;
		}

		internal override float Dist(Vector3 p) => Math.Max(0, Vector3.Distance(p, transform.position + center) - radius);
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;

		internal void Move(float dt)
		{
			// Exact for constant gravity, so a shell lands where its flight time says.
			Vector3 g = useGravity ? Physics.gravity : Vector3.zero;
			transform.position += velocity * dt + g * (dt * dt / 2);
			velocity += g * dt;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider?.transform;
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5 };
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		// A name not known yet gets the next free layer from 8 on.
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for a name with no layer; this stub adds the name instead.
			if (!layers.TryGetValue(layerName, out int l))
				layers[layerName] = l = Math.Max(7, layers.Values.Max()) + 1;
			return l;
		}

		public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static IEnumerable<Collider> On(int mask) => Engine.All<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0);

		static List<RaycastHit> Cast(Ray r, float max, int mask)
		{
			var l = new List<RaycastHit>();
			foreach (var c in On(mask))
				if (c.Hit(r, out float d) && d <= max)
					l.Add(new RaycastHit { point = r.GetPoint(d), distance = d, collider = c });
			l.Sort((a, b) => a.distance.CompareTo(b.distance));
			return l;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			var l = Cast(ray, maxDistance, layerMask);
			hitInfo = l.FirstOrDefault();
			return l.Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) =>
			Cast(new Ray(origin, direction), maxDistance, layerMask).ToArray();

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			On(layerMask).Where(c => c.Dist(position) <= radius).ToArray();
	}
}
