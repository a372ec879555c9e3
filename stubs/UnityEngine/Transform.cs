// Stand-in for Unity's Transform. Every turn in the game is about the vertical axis, so this
// plain replacement keeps one angle (heading about Y, 0 along +z, positive to the right).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only World here; Unity's Space also has Self.
	/// </summary>
	public enum Space
	{
		World
	}

	public class Transform : Component
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		private float yaw;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 worldPosition = position;
				float worldYaw = WorldYaw;
				Vector3 worldScale = WorldScale;
				if(parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if(value != null)
				{
					value.children.Add(this);
				}
				Vector3 parentScale = value == null ? Vector3.one : value.WorldScale;
				localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
				position = worldPosition;
				eulerAngles = new Vector3(0, worldYaw, 0);
				Engine.Refresh(gameObject);
			}
		}

		internal float WorldYaw
		{
			get { return parentTransform == null ? yaw : parentTransform.WorldYaw + yaw; }
		}

		internal Vector3 WorldScale
		{
			get
			{
				if(parentTransform == null)
				{
					return localScale;
				}
				Vector3 p = parentTransform.WorldScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles
		{
			get { return new Vector3(0, Wrap(WorldYaw), 0); }
			set { yaw = value.y - (parentTransform == null ? 0 : parentTransform.WorldYaw); }
		}

		public Vector3 localEulerAngles
		{
			get { return new Vector3(0, Wrap(yaw), 0); }
			set { yaw = value.y; }
		}

		public Vector3 forward
		{
			get { return TransformDirection(new Vector3(0, 0, 1)); }
		}

		/// <summary>
		/// Only eulers.y is used; Unity turns about x and z as well.
		/// </summary>
		public void Rotate(Vector3 eulers)
		{
			yaw += eulers.y;
		}

		/// <summary>
		/// xAngle, zAngle and relativeTo are ignored; Unity turns about all three axes, in world or
		/// local space.
		/// </summary>
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			yaw += yAngle;
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return Turn(direction, WorldYaw);
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 s = WorldScale;
			return position + Turn(new Vector3(point.x * s.x, point.y * s.y, point.z * s.z), WorldYaw);
		}

		private Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 s = WorldScale;
			Vector3 local = Turn(point - position, -WorldYaw);
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		// Height is ignored: the heading turns to face the target across the ground.
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if(d.x != 0 || d.z != 0)
			{
				eulerAngles = new Vector3(0, (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
			}
		}

		internal static Vector3 Turn(Vector3 v, float degrees)
		{
			double r = degrees * Math.PI / 180;
			float c = (float)Math.Cos(r);
			float s = (float)Math.Sin(r);
			return new Vector3(v.x * c + v.z * s, v.y, v.z * c - v.x * s);
		}

		internal static float Wrap(float degrees)
		{
			float d = degrees % 360f;
			return d < 0 ? d + 360f : d;
		}

		internal override void CopyTo(Component copy, Dictionary<Object, Object> map)
		{
			Transform t = (Transform)copy;
			t.localPosition = localPosition;
			t.yaw = yaw;
			t.localScale = localScale;
		}
	}
}
