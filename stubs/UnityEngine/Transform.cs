// Stand-in for Unity's Transform and RectTransform: hierarchy and pose (no scale).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform p;
		internal readonly List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Vector3 position
		{
			get => p == null ? localPosition : p.position + p.rotation * localPosition;
			set => localPosition = p == null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
		}

		public Quaternion rotation
		{
			get => p == null ? localRotation : p.rotation * localRotation;
			set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;

		public Transform parent { get => p; set => SetParent(value); }
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];

		/// <summary>
		/// Only a direct child whose name matches exactly is found here, whereas Unity's Find also
		/// follows paths such as "a/b".
		/// </summary>
		public Transform Find(string n)
		{
			foreach (var k in kids)
				if (k.name == n)
					return k;
			return null;
		}

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			var pos = position;
			var rot = rotation;
			Attach(parent);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
			}
			gameObject.Refresh();
		}

		internal void Attach(Transform np)
		{
			p?.kids.Remove(this);
			p = np;
			np?.kids.Add(this);
		}

		public void LookAt(Vector3 worldPosition)
		{
			if (worldPosition != position)
				rotation = Quaternion.LookRotation(worldPosition - position);
		}

		public void LookAt(Transform target) => LookAt(target.position);

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.World)
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			else
				localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
		}
	}

	public class RectTransform : Transform { }
}
