// Stand-in for UnityEngine.BoxCollider (Unity engine): a box shape for the physics queries.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool GetBox(out Vector3 c, out Vector3 axis0, out Vector3 axis1, out Vector3 axis2, out Vector3 half)
		{
			return LocalBox(center, size, out c, out axis0, out axis1, out axis2, out half);
		}
	}
}
