// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine; StandIn/Coroutines.cs advances it once a frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		// Nested IEnumerators run on top of the one that yielded them.
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		// What the coroutine waits on, and from which frame/time.
		internal object m_Waiting;
		internal int m_WaitFrame;
		internal double m_ResumeTime;

		internal Coroutine()
		{
		}
	}
}
