// Stand-in for UnityEngine.NavMesh (Unity engine): the stand-in's navigation mesh covers everywhere.
namespace UnityEngine
{
	public static class NavMesh
	{
		public const int AllAreas = -1;

		// Every point lies on the navigation mesh: the nearest point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			hit.position = sourcePosition;
			hit.distance = 0f;
			hit.hit = true;
			return true;
		}
	}
}
