// Stand-in for UnityEngine.ParticleSystem (Unity engine): keeps whether it plays and how long it has run; draws nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool m_IsPlaying;
		float m_Time;

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_IsPlaying = true;
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_IsPlaying = false;
		}

		// Removes the particles: the run time starts again.
		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem ps in Systems(withChildren)) ps.m_Time = 0f;
		}

		// Runs the system forward by t seconds (from the start when restart), leaving it paused.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				if (restart) ps.m_Time = 0f;
				ps.m_Time += t;
				ps.m_IsPlaying = false;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
