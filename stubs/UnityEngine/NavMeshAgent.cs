// Stand-in for UnityEngine.NavMeshAgent (Unity engine): walks straight to its destination at its speed, in its Update each frame.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_Destination;
		bool m_HasPath;
		bool m_Stopped;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public bool updateRotation { get; set; } = true;
		public bool autoTraverseOffMeshLink { get; set; } = true;

		// Every point is on the stand-in's navigation mesh, so a path always reaches its end.
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }

		public Vector3 destination
		{
			get { return m_HasPath ? m_Destination : transform.position; }
			set
			{
				m_Destination = value;
				m_HasPath = true;
			}
		}

		public void Stop() { m_Stopped = true; }
		public void Resume() { m_Stopped = false; }

		// Puts the agent at the position and drops its path.
		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			m_HasPath = false;
			return true;
		}

		void Update()
		{
			if (!m_HasPath || m_Stopped) return;
			Vector3 position = transform.position;
			Vector3 to = m_Destination - position;
			if (to.sqrMagnitude < 1E-08f)
			{
				m_HasPath = false;
				return;
			}
			if (updateRotation)
			{
				Vector3 flat = new Vector3(to.x, 0f, to.z);
				if (flat.sqrMagnitude > 1E-08f)
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
			}
			transform.position = Vector3.MoveTowards(position, m_Destination, speed * Time.deltaTime);
			if (transform.position == m_Destination) m_HasPath = false;
		}
	}
}
