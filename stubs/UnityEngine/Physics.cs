// Stand-in for Unity's physics components. Plain: rigidbodies move by their velocity with no
// gravity or collisions, and colliders are world-space boxes tested for trigger overlaps.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			((Rigidbody)copy).isKinematic = isKinematic;
		}
	}

	public abstract class Collider : Component
	{
		private static int lastId;
		internal readonly int id = ++lastId;

		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		internal bool Live
		{
			get { return enabled && !destroyed && gameObject.activeInHierarchy; }
		}

		// The Rigidbody on this collider's object or the nearest parent.
		internal Rigidbody Body
		{
			get
			{
				for(Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if(body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		internal abstract void Bounds(out Vector3 center, out Vector3 extents);

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			((Collider)copy).enabled = enabled;
			((Collider)copy).isTrigger = isTrigger;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override void Bounds(out Vector3 worldCenter, out Vector3 extents)
		{
			worldCenter = transform.TransformPoint(center);
			Vector3 s = transform.WorldScale;
			float ex = Math.Abs(size.x * s.x) / 2, ez = Math.Abs(size.z * s.z) / 2;
			double r = transform.WorldYaw * Math.PI / 180;
			float c = (float)Math.Abs(Math.Cos(r)), n = (float)Math.Abs(Math.Sin(r));
			extents = new Vector3(c * ex + n * ez, Math.Abs(size.y * s.y) / 2, n * ex + c * ez);
		}

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			base.CopyTo(copy, map);
			((BoxCollider)copy).center = center;
			((BoxCollider)copy).size = size;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		internal override void Bounds(out Vector3 worldCenter, out Vector3 extents)
		{
			// The sphere is always centred on the transform: this stub has no center property,
			// while Unity's SphereCollider has one.
			worldCenter = transform.position;
			Vector3 s = transform.WorldScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			extents = new Vector3(r, r, r);
		}

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			base.CopyTo(copy, map);
			((SphereCollider)copy).radius = radius;
		}
	}
}
