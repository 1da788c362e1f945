// Stand-in for UnityEngine.WaitForEndOfFrame (Unity engine): a coroutine resumes after LateUpdate of the current frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
