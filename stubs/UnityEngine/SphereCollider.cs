// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere shape for the physics queries.
using System;

namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool GetCore(out Vector3 p, out Vector3 q, out float r)
		{
			Vector3 s = WorldScale(transform);
			p = q = LocalToWorld(center);
			r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
			return true;
		}
	}
}
