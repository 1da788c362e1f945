// Stand-in for UnityEngine.NavMeshPathStatus (Unity engine): whether a NavMeshAgent's path reaches its destination.
namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}
}
