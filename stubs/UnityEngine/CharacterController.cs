// Stand-in for UnityEngine.CharacterController (Unity engine): an upright capsule that Move slides until it touches a solid collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		bool m_IsGrounded;

		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public float skinWidth { get; set; } = 0.08f;
		public bool detectCollisions { get; set; } = true;

		// Whether the last Move was stopped going down.
		public bool isGrounded { get { return m_IsGrounded; } }

		internal override bool GetCore(out Vector3 p, out Vector3 q, out float r)
		{
			return LocalCapsule(center, height, radius, 1, out p, out q, out r);
		}

		// Moves sideways, then up or down, each part stopping where the capsule would touch a solid collider;
		// sends OnControllerColliderHit for each collider run into.
		public void Move(Vector3 motion)
		{
			if (!enabled || !gameObject.activeInHierarchy) return;

			List<Collider> solids = new List<Collider>();
			foreach (Collider other in Physics.LiveColliders(Physics.AllLayers))
			{
				// Colliders of this object and its children move with it.
				if (other == this || other.isTrigger || IsInside(other.transform, transform)) continue;
				if (Physics.IsIgnored(this, other)) continue;
				CharacterController controller = other as CharacterController;
				if (controller != null && !controller.detectCollisions) continue;
				// Already touching at the start: let the capsule move out of it.
				if (Overlaps(other)) continue;
				solids.Add(other);
			}

			Vector3 start = transform.position;
			Vector3 offset = Vector3.zero;
			List<ControllerColliderHit> hits = new List<ControllerColliderHit>();

			Vector3 sideways = new Vector3(motion.x, 0f, motion.z);
			offset = Sweep(solids, offset, sideways, motion, hits);

			Vector3 vertical = new Vector3(0f, motion.y, 0f);
			int before = hits.Count;
			offset = Sweep(solids, offset, vertical, motion, hits);
			m_IsGrounded = motion.y < 0f && hits.Count > before;

			transform.position = start + offset;

			foreach (ControllerColliderHit hit in hits)
				gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
		}

		static bool IsInside(Transform t, Transform root)
		{
			for (; t != null; t = t.parent)
			{
				if (t == root) return true;
			}
			return false;
		}

		// Moves the capsule (already displaced by 'from') along 'step'; gives the displacement it reaches.
		Vector3 Sweep(List<Collider> solids, Vector3 from, Vector3 step, Vector3 motion, List<ControllerColliderHit> hits)
		{
			float length = step.magnitude;
			if (length < 1E-06f) return from;

			Vector3 p, q;
			float r;
			GetCore(out p, out q, out r);
			int samples = Math.Min(200, Math.Max(1, (int)Math.Ceiling(length / Math.Max(0.01f, r * 0.5f))));

			Vector3 safe = from;
			for (int i = 1; i <= samples; i++)
			{
				Vector3 probe = from + step * ((float)i / samples);
				Collider blocker = FirstOverlap(solids, probe);
				if (blocker == null)
				{
					safe = probe;
					continue;
				}
				// Narrow down the contact between the last free spot and the blocked one.
				Vector3 blocked = probe;
				for (int k = 0; k < 10; k++)
				{
					Vector3 mid = (safe + blocked) * 0.5f;
					if (FirstOverlap(solids, mid) == null) safe = mid;
					else blocked = mid;
				}
				hits.Add(MakeHit(blocker, safe, motion));
				return safe;
			}
			return safe;
		}

		Collider FirstOverlap(List<Collider> solids, Vector3 offset)
		{
			foreach (Collider other in solids)
			{
				if (Overlaps(other, offset)) return other;
			}
			return null;
		}

		ControllerColliderHit MakeHit(Collider other, Vector3 offset, Vector3 motion)
		{
			Vector3 p, q, nearest;
			float r;
			GetCore(out p, out q, out r);
			float distance = other.SegmentDistance(p + offset, q + offset, out nearest);
			Vector3 normal = other.Normal(nearest);
			ControllerColliderHit hit = new ControllerColliderHit();
			hit.m_Controller = this;
			hit.m_Collider = other;
			hit.m_Point = nearest - normal * distance;
			hit.m_Normal = normal;
			hit.m_MoveDirection = motion.normalized;
			hit.m_MoveLength = motion.magnitude;
			return hit;
		}
	}
}
