// Stand-in for the Unity engine: Physics, worked out on the colliders' world bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
			else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
		}

		internal static bool Ignored(Collider a, Collider b) { return ignored.Contains((a, b)); }

		// Enabled colliders on active objects.
		internal static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.Live) list.Add(c);
			}
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		// Nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				RaycastHit hit;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, distance)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), distance, layerMask);
		}

		// As in Unity 3, this tests the colliders' bounding volumes.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in LiveColliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
			return found.ToArray();
		}

		// How far `self` (moved with `mover`) gets along `motion`, axis by axis, before touching a solid collider
		// that it does not already overlap and that is not its own or ignored.
		internal static Vector3 Sweep(Collider self, Transform mover, Vector3 motion, out CollisionFlags flags)
		{
			flags = CollisionFlags.None;
			Bounds b = self.bounds;
			List<Bounds> solids = new List<Bounds>();
			foreach (Collider c in LiveColliders())
				if (!c.isTrigger && c != self && !Own(mover, c.transform) && !Ignored(self, c) && !Overlap(b, c.bounds)) solids.Add(c.bounds);
			Vector3 done = Vector3.zero;
			int[] order = { 0, 2, 1 };
			foreach (int axis in order)
			{
				float d = motion[axis];
				if (d == 0f) continue;
				bool blocked = false;
				foreach (Bounds o in solids)
				{
					Bounds swept = b;
					Vector3 shift = Vector3.zero;
					shift[axis] = d;
					swept.Encapsulate(b.min + shift);
					swept.Encapsulate(b.max + shift);
					if (!Overlap(swept, o)) continue;
					blocked = true;
					d = d > 0f ? Mathf.Max(0f, Mathf.Min(d, o.min[axis] - b.max[axis])) : Mathf.Min(0f, Mathf.Max(d, o.max[axis] - b.min[axis]));
				}
				if (blocked) flags |= axis != 1 ? CollisionFlags.Sides : motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
				done[axis] = d;
				Vector3 step = Vector3.zero;
				step[axis] = d;
				b.center += step;
			}
			return done;
		}

		static bool Own(Transform root, Transform t)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}

		// Once a frame: non-kinematic bodies fall and move with their velocity, stopping against solid colliders.
		internal static void Step(float deltaTime)
		{
			if (deltaTime <= 0f) return;
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
				((Rigidbody)o).Integrate(deltaTime);
		}
	}
}
