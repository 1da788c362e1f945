// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation a coroutine can wait on until isDone.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;

		public bool isDone
		{
			get { return m_IsDone; }
		}

		internal void Complete()
		{
			m_IsDone = true;
		}
	}
}
