// Stand-in for the Unity engine: ParticleEmitter (legacy particles; nothing drawn, emitted particles are counted).
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		int m_Count;

		public bool emit = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;

		public int particleCount { get { return m_Count; } }

		// A burst of minEmission..maxEmission particles.
		public void Emit() { Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission))); }

		public void Emit(int count) { m_Count += count; }

		public void ClearParticles() { m_Count = 0; }
	}
}
