// Stand-in for the Unity engine: Collider, its kinds, CharacterController and CollisionFlags (boxes, no real shapes).
namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (body != null) return body;
				}
				return null;
			}
		}

		// The shape's box in local space; the world bounds enclose its eight transformed corners.
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		public virtual Bounds bounds
		{
			get
			{
				Vector3 c = LocalCenter, e = LocalSize * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
				for (int i = 1; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}

		internal bool Live { get { return m_Enabled && gameObject.active; } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			float d;
			Vector3 normal;
			if (b.Contains(ray.origin) || !b.Hit(ray.origin, ray.direction, out d, out normal) || d > distance) return false;
			hitInfo = new RaycastHit(ray.GetPoint(d), normal, d, this);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override Vector3 LocalCenter { get { return center; } }
		/// <summary>
		/// The world box comes from this box's rotated corners, so it grows as the sphere turns,
		/// unlike Unity's.
		/// </summary>
		internal override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize
		{
			get
			{
				Vector3 s = Vector3.one * (radius * 2f);
				s[direction] = Mathf.Max(height, radius * 2f);
				return s;
			}
		}
	}

	/// <summary>
	/// Without a mesh it collides as the unit box at its transform; Unity uses the mesh's shape.
	/// </summary>
	public class MeshCollider : Collider
	{
	}

	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		/// <summary>
		/// Move here reads neither this nor slopeLimit; Unity climbs steps and slopes up to them.
		/// </summary>
		public float stepOffset { get; set; } = 0.3f;

		Vector3 m_Velocity;
		CollisionFlags m_Flags;

		public Vector3 velocity { get { return m_Velocity; } }
		public bool isGrounded { get { return (m_Flags & CollisionFlags.Below) != 0; } }
		public CollisionFlags collisionFlags { get { return m_Flags; } }

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }

		// An upright capsule: its box does not grow as it turns.
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(LocalSize, transform.lossyScale)); } }

		// Moves axis by axis and stops at the first collider in the way.
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 done = Physics.Sweep(this, transform, motion, out m_Flags);
			transform.position += done;
			m_Velocity = Time.deltaTime > 0f ? done / Time.deltaTime : Vector3.zero;
			return m_Flags;
		}

		public bool SimpleMove(Vector3 speed)
		{
			// Unity adds gravity in SimpleMove; here none is added.
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
			return isGrounded;
		}
	}
}
