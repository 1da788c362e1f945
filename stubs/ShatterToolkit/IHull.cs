// Stand-in for ShatterToolkit.IHull (Shatter Toolkit plug-in): a mesh that can be split by a plane.
using UnityEngine;

namespace ShatterToolkit
{
	public interface IHull
	{
		bool IsEmpty { get; }

		void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB);

		Mesh GetMesh();
	}
}
