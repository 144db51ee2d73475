// Part of the Unity engine stand-in: rays and ray casts against the enabled box colliders of active objects (boxes
// aligned with the world axes: rotation is not taken into account), the nearest hit first; as in Unity, a ray that starts inside a box
// does not hit it.
using System;

namespace UnityEngine
{
	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) : this() => (this.origin, this.direction) = (origin, direction.normalized);
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Vector3 GetPoint(float distance) => origin + direction * distance;
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float best = maxDistance;
			foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!box.enabled || box.isTrigger) continue;
				Vector3 center = box.transform.position + box.center, half = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
				float near = 0f, far = best;
				if (!Slab(ray.origin.x, ray.direction.x, center.x - half.x, center.x + half.x, ref near, ref far)
				    || !Slab(ray.origin.y, ray.direction.y, center.y - half.y, center.y + half.y, ref near, ref far)
				    || !Slab(ray.origin.z, ray.direction.z, center.z - half.z, center.z + half.z, ref near, ref far) || near <= 0f) continue;
				best = near;
				hitInfo = new RaycastHit { collider = box, point = ray.GetPoint(near), distance = near };
			}
			return hitInfo.collider != null;
		}

		static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
		{
			if (Math.Abs(dir) < 1e-8f) return origin >= min && origin <= max;
			float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
			near = Math.Max(near, Math.Min(t1, t2));
			far = Math.Min(far, Math.Max(t1, t2));
			return near <= far;
		}
	}
}
