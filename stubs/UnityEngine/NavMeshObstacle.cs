// Stand-in for UnityEngine.NavMeshObstacle (Unity engine): keeps its settings; the stand-in's navigation walks straight.
namespace UnityEngine
{
	public class NavMeshObstacle : Behaviour
	{
		public bool carving { get; set; }
	}
}
