// Stand-in for UnityEngine.Collider (Unity engine): a shape at its transform that the physics queries and triggers test against.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;
		bool m_IsTrigger;
		PhysicMaterial m_Material;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		public PhysicMaterial material
		{
			get
			{
				if (m_Material == null) m_Material = new PhysicMaterial();
				return m_Material;
			}
			set { m_Material = value; }
		}

		// The Rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		// The world-space box around the shape.
		public Bounds bounds
		{
			// Ignores enabled and active state; Unity gives an empty box for a disabled collider
			// or inactive object.
			get
			{
				Vector3 c, a0, a1, a2, h;
				float r;
				if (GetBox(out c, out a0, out a1, out a2, out h))
				{
					Vector3 e = new Vector3(
						Math.Abs(a0.x) * h.x + Math.Abs(a1.x) * h.y + Math.Abs(a2.x) * h.z,
						Math.Abs(a0.y) * h.x + Math.Abs(a1.y) * h.y + Math.Abs(a2.y) * h.z,
						Math.Abs(a0.z) * h.x + Math.Abs(a1.z) * h.y + Math.Abs(a2.z) * h.z);
					return new Bounds(c, e * 2f);
				}
				Vector3 p, q;
				if (GetCore(out p, out q, out r))
				{
					Vector3 lo = new Vector3(Math.Min(p.x, q.x) - r, Math.Min(p.y, q.y) - r, Math.Min(p.z, q.z) - r);
					Vector3 hi = new Vector3(Math.Max(p.x, q.x) + r, Math.Max(p.y, q.y) + r, Math.Max(p.z, q.z) + r);
					return new Bounds((lo + hi) * 0.5f, hi - lo);
				}
				return new Bounds(transform.position, Vector3.zero);
			}
		}

		// Sphere-like shapes: a segment p..q swollen by radius r, in world space.
		internal virtual bool GetCore(out Vector3 p, out Vector3 q, out float r)
		{
			p = q = Vector3.zero;
			r = 0f;
			return false;
		}

		// Box-like shapes: centre, unit axes and half extents, in world space.
		internal virtual bool GetBox(out Vector3 center, out Vector3 axis0, out Vector3 axis1, out Vector3 axis2, out Vector3 half)
		{
			center = axis0 = axis1 = axis2 = half = Vector3.zero;
			return false;
		}

		// Signed distance from a world point to the shape's surface (negative inside).
		internal float Distance(Vector3 point)
		{
			Vector3 p, q, c, a0, a1, a2, h;
			float r;
			if (GetCore(out p, out q, out r))
				return (point - ClosestOnSegment(p, q, point)).magnitude - r;
			if (GetBox(out c, out a0, out a1, out a2, out h))
			{
				Vector3 d = point - c;
				float qx = Math.Abs(Vector3.Dot(d, a0)) - h.x;
				float qy = Math.Abs(Vector3.Dot(d, a1)) - h.y;
				float qz = Math.Abs(Vector3.Dot(d, a2)) - h.z;
				Vector3 outside = new Vector3(Math.Max(qx, 0f), Math.Max(qy, 0f), Math.Max(qz, 0f));
				return outside.magnitude + Math.Min(Math.Max(qx, Math.Max(qy, qz)), 0f);
			}
			return float.PositiveInfinity;
		}

		// The outward surface direction near a point (the distance's gradient).
		internal Vector3 Normal(Vector3 point)
		{
			const float e = 0.001f;
			Vector3 n = new Vector3(
				Distance(point + new Vector3(e, 0f, 0f)) - Distance(point - new Vector3(e, 0f, 0f)),
				Distance(point + new Vector3(0f, e, 0f)) - Distance(point - new Vector3(0f, e, 0f)),
				Distance(point + new Vector3(0f, 0f, e)) - Distance(point - new Vector3(0f, 0f, e)));
			return n.normalized;
		}

		// The point of segment a..b nearest to the shape, and its signed distance (the distance is convex along the segment).
		internal float SegmentDistance(Vector3 a, Vector3 b, out Vector3 nearest)
		{
			float lo = 0f, hi = 1f;
			if ((b - a).sqrMagnitude > 1E-10f)
			{
				for (int i = 0; i < 40; i++)
				{
					float m1 = lo + (hi - lo) / 3f;
					float m2 = hi - (hi - lo) / 3f;
					if (Distance(a + (b - a) * m1) <= Distance(a + (b - a) * m2)) hi = m2;
					else lo = m1;
				}
			}
			nearest = a + (b - a) * ((lo + hi) * 0.5f);
			return Distance(nearest);
		}

		// Whether the two shapes overlap.
		internal bool Overlaps(Collider other)
		{
			return Overlaps(other, Vector3.zero);
		}

		// Whether the two shapes overlap with this one moved by offset.
		internal bool Overlaps(Collider other, Vector3 offset)
		{
			Vector3 p, q, nearest;
			float r;
			if (GetCore(out p, out q, out r))
				return other.SegmentDistance(p + offset, q + offset, out nearest) <= r;
			if (other.GetCore(out p, out q, out r))
				return SegmentDistance(p - offset, q - offset, out nearest) <= r;
			Vector3 c0, a0, b0, d0, h0, c1, a1, b1, d1, h1;
			if (!GetBox(out c0, out a0, out b0, out d0, out h0) || !other.GetBox(out c1, out a1, out b1, out d1, out h1))
				return false;
			return BoxesOverlap(c0 + offset, new Vector3[] { a0, b0, d0 }, h0, c1, new Vector3[] { a1, b1, d1 }, h1);
		}

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 point)
		{
			Vector3 ab = b - a;
			float len2 = ab.sqrMagnitude;
			if (len2 < 1E-10f) return a;
			float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / len2);
			return a + ab * t;
		}

		// Separating-axis test of two oriented boxes.
		static bool BoxesOverlap(Vector3 ca, Vector3[] axesA, Vector3 ha, Vector3 cb, Vector3[] axesB, Vector3 hb)
		{
			Vector3 d = cb - ca;
			Vector3[] tests = new Vector3[15];
			int n = 0;
			for (int i = 0; i < 3; i++) tests[n++] = axesA[i];
			for (int i = 0; i < 3; i++) tests[n++] = axesB[i];
			for (int i = 0; i < 3; i++)
				for (int j = 0; j < 3; j++)
					tests[n++] = Vector3.Cross(axesA[i], axesB[j]);
			foreach (Vector3 axis in tests)
			{
				if (axis.sqrMagnitude < 1E-8f) continue;
				float ra = ha.x * Math.Abs(Vector3.Dot(axesA[0], axis)) + ha.y * Math.Abs(Vector3.Dot(axesA[1], axis)) + ha.z * Math.Abs(Vector3.Dot(axesA[2], axis));
				float rb = hb.x * Math.Abs(Vector3.Dot(axesB[0], axis)) + hb.y * Math.Abs(Vector3.Dot(axesB[1], axis)) + hb.z * Math.Abs(Vector3.Dot(axesB[2], axis));
				if (Math.Abs(Vector3.Dot(d, axis)) > ra + rb) return false;
			}
			return true;
		}

		// The size of the transform's scale in the world.
		internal static Vector3 WorldScale(Transform t)
		{
			Vector3 s = t.lossyScale;
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}

		// A point given in the collider's local space, in world space.
		internal Vector3 LocalToWorld(Vector3 local)
		{
			Transform t = transform;
			return t.position + t.rotation * Vector3.Scale(local, WorldScale(t));
		}

		// A box given in local space (centre and size) in world space.
		internal bool LocalBox(Vector3 localCenter, Vector3 size, out Vector3 center, out Vector3 axis0, out Vector3 axis1, out Vector3 axis2, out Vector3 half)
		{
			Transform t = transform;
			Quaternion rot = t.rotation;
			Vector3 s = WorldScale(t);
			center = LocalToWorld(localCenter);
			axis0 = rot * Vector3.right;
			axis1 = rot * Vector3.up;
			axis2 = rot * Vector3.forward;
			half = new Vector3(Math.Abs(size.x) * s.x, Math.Abs(size.y) * s.y, Math.Abs(size.z) * s.z) * 0.5f;
			return true;
		}

		// A capsule given in local space (centre, height, radius, axis 0/1/2) as a world segment and radius.
		internal bool LocalCapsule(Vector3 localCenter, float height, float radius, int direction, out Vector3 p, out Vector3 q, out float r)
		{
			Transform t = transform;
			Vector3 s = WorldScale(t);
			Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
			float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
			float across = direction == 0 ? Math.Max(s.y, s.z) : direction == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z);
			r = radius * across;
			float halfSegment = Math.Max(0f, height * along * 0.5f - r);
			Vector3 c = LocalToWorld(localCenter);
			Vector3 worldAxis = t.rotation * axis;
			p = c - worldAxis * halfSegment;
			q = c + worldAxis * halfSegment;
			return true;
		}
	}
}
