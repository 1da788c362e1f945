// Stand-in for UnityEngine.AnimatorStateInfo (Unity engine): what an Animator layer is playing and how far.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_FullPath;
		internal int m_ShortName;
		internal float m_NormalizedTime;
		internal float m_Length;

		public int fullPathHash { get { return m_FullPath; } }
		public int shortNameHash { get { return m_ShortName; } }
		// How far the state has played: 1 is one whole pass of its motion.
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public bool loop { get { return false; } }

		// True when name ("Layer.State" or "State") names this state.
		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_FullPath || hash == m_ShortName;
		}
	}
}
