// Stand-in for UnityEngine.Physics (Unity engine): shape queries over the live enabled colliders and trigger enter/stay/exit; no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		internal const int AllLayers = -1;

		static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
		// Trigger pairs that overlapped in the last step, by pair key.
		static Dictionary<long, Collider[]> s_TriggerPairs = new Dictionary<long, Collider[]>();

		static long PairKey(Collider a, Collider b)
		{
			long x = a.GetInstanceID();
			long y = b.GetInstanceID();
			return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) s_IgnoredPairs.Add(PairKey(collider1, collider2));
			else s_IgnoredPairs.Remove(PairKey(collider1, collider2));
		}

		internal static bool IsIgnored(Collider a, Collider b)
		{
			return s_IgnoredPairs.Contains(PairKey(a, b));
		}

		// Enabled colliders on active objects whose layer is in the mask.
		internal static List<Collider> LiveColliders(int layerMask)
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				int layer = c.gameObject.layer;
				if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
				live.Add(c);
			}
			return live;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in LiveColliders(layerMask))
			{
				if (c.Distance(position) <= radius) found.Add(c);
			}
			return found.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		// Sweeps a sphere along the ray; the nearest collider it touches (those it starts inside are not hit).
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			bool any = false;
			float best = float.PositiveInfinity;
			foreach (Collider c in LiveColliders(layerMask))
			{
				float t;
				if (!March(c, origin, dir, radius, maxDistance, out t) || t >= best) continue;
				Vector3 center = origin + dir * t;
				Vector3 normal = c.Normal(center);
				best = t;
				any = true;
				hitInfo.collider = c;
				hitInfo.distance = t;
				hitInfo.normal = normal;
				hitInfo.point = center - normal * (c.Distance(center));
			}
			return any;
		}

		// Sphere tracing: steps along the ray by the distance to the shape until it touches it.
		static bool March(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, out float t)
		{
			const float touch = 1E-04f;
			t = 0f;
			float d = c.Distance(origin) - radius;
			if (d <= 0f) return false;
			for (int i = 0; i < 512; i++)
			{
				if (d <= touch) return true;
				t += d;
				if (t > maxDistance) return false;
				d = c.Distance(origin + dir * t) - radius;
			}
			return false;
		}

		// Called by the frame loop once a frame: OnTriggerEnter/Stay/Exit to both objects of each pair of a
		// trigger and another collider (one of them moving: with a Rigidbody or a CharacterController).
		internal static void StepPhysics()
		{
			List<Collider> live = LiveColliders(AllLayers);
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				Collider a = live[i];
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject || IsIgnored(a, b)) continue;
					if (!Moves(a) && !Moves(b)) continue;
					if (a.Overlaps(b)) now[PairKey(a, b)] = new Collider[] { a, b };
				}
			}

			Dictionary<long, Collider[]> before = s_TriggerPairs;
			s_TriggerPairs = now;
			foreach (KeyValuePair<long, Collider[]> pair in now)
			{
				string message = before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Value[0], pair.Value[1], message);
			}
			foreach (KeyValuePair<long, Collider[]> pair in before)
			{
				if (!now.ContainsKey(pair.Key)) Send(pair.Value[0], pair.Value[1], "OnTriggerExit");
			}
		}

		static bool Moves(Collider c)
		{
			return c is CharacterController || c.attachedRigidbody != null;
		}

		static void Send(Collider a, Collider b, string message)
		{
			if (a != null && b != null)
			{
				a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
				b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
			}
			else if (a != null)
			{
				a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			}
			else if (b != null)
			{
				b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
