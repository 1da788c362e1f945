// Stand-in for UnityEngine.NavMesh (Unity engine): the stand-in's navigation mesh covers everywhere.
namespace UnityEngine
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		// Every point lies on the navigation mesh: the nearest point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// Ignores maxDistance and areaMask, which Unity heeds.
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.distance = 0f;
			hit.hit = true;
			return true;
		}
	
		// The navigation mesh covers everywhere: the path is the straight line between the points.
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new Vector3[] { sourcePosition, targetPosition };
			return true;
		}
	}
}
