// Stand-in for the Unity engine: Rigidbody and ForceMode.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		public bool detectCollisions { get; set; } = true;
		public float maxAngularVelocity { get; set; } = 7f;

		bool sleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// Unity applies the force at the next physics step; this stub changes velocity at
			// once, scaled by fixedDeltaTime for Force and Acceleration.
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * dt / mass; break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
			sleeping = false;
		}

		/// <summary>
		/// Moves the transform at once, where Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void Integrate(float dt)
		{
			if (isKinematic || sleeping) return;
			Vector3 v = velocity;
			if (useGravity) v += Physics.gravity * dt;
			v *= Mathf.Clamp01(1f - drag * dt);
			Collider own = GetComponent(typeof(Collider)) as Collider;
			if (own != null && own.Live && !own.isTrigger && detectCollisions)
			{
				CollisionFlags flags;
				Vector3 done = Physics.Sweep(own, transform, v * dt, out flags);
				for (int i = 0; i < 3; i++) if (done[i] != v[i] * dt) v[i] = 0f;
				transform.position += done;
			}
			else transform.position += v * dt;
			velocity = v;
			Vector3 w = angularVelocity;
			if (!freezeRotation && w != Vector3.zero)
			{
				if (w.magnitude > maxAngularVelocity) angularVelocity = w = w.normalized * maxAngularVelocity;
				transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
			}
		}
	}
}
