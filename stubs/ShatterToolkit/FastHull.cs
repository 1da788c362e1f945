// Stand-in for ShatterToolkit.FastHull (Shatter Toolkit plug-in): cuts no triangles; a split keeps the whole mesh on the side of the plane its centre lies on.
using UnityEngine;

namespace ShatterToolkit
{
	public class FastHull : IHull
	{
		private readonly Mesh mesh;

		public FastHull(Mesh mesh)
		{
			this.mesh = mesh;
		}

		public bool IsEmpty
		{
			get { return mesh == null || mesh.vertexCount == 0; }
		}

		// resultA is the part behind the plane, resultB the part in front (on the normal's side); one of them is empty.
		public void Split(Vector3 localPointOnPlane, Vector3 localPlaneNormal, bool fillCut, UvMapper uvMapper, ColorMapper colorMapper, out IHull resultA, out IHull resultB)
		{
			var empty = new FastHull(null);
			if (IsEmpty)
			{
				resultA = empty;
				resultB = empty;
				return;
			}

			bool inFront = Vector3.Dot(mesh.bounds.center - localPointOnPlane, localPlaneNormal) >= 0f;
			resultA = inFront ? empty : this;
			resultB = inFront ? this : empty;
		}

		public Mesh GetMesh()
		{
			return mesh;
		}
	}
}
