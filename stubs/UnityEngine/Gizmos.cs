// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing aids; there is no editor, so nothing is drawn.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawCube(Vector3 center, Vector3 size) { }

		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
