// Stand-in for UnityEngine.MeshCollider (Unity engine): tested as the box of its mesh's bounds.
namespace UnityEngine
{
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }

		internal override bool GetBox(out Vector3 c, out Vector3 axis0, out Vector3 axis1, out Vector3 axis2, out Vector3 half)
		{
			if (sharedMesh == null)
			{
				c = axis0 = axis1 = axis2 = half = Vector3.zero;
				return false;
			}
			Bounds b = sharedMesh.bounds;
			return LocalBox(b.center, b.size, out c, out axis0, out axis1, out axis2, out half);
		}
	}
}
