// Stand-in for UnityEngine.AI.NavMeshPath (Unity engine): the stand-in's paths are straight lines.
namespace UnityEngine
{
	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}
}
