// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule shape along the local y axis for the physics queries.
namespace UnityEngine
{
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override bool GetCore(out Vector3 p, out Vector3 q, out float r)
		{
			return LocalCapsule(center, height, radius, 1, out p, out q, out r);
		}
	}
}
