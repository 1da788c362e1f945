/*
 * Throws a projectile along an arc from its start position to a ground point and hits the area
 * there on landing. OnStart fixes the start and end points, the flight time and the arc height.
 * UpdateAction places the projectile by progress along that curve, then hits and finishes once
 * progress reaches 1. IsExpired never ends it, so landing is the only way this code finishes.
 */
using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 포물선으로 던지는 발사체. 대상(없으면 앞쪽 Distance)의 바닥에 떨어지면 범위 안을 때리고 끝난다.
	/// </summary>
	public class ThrowAction : ActionBase
	{
		const float DEFAULT_SPEED = 10f;
		/// <summary>
		/// For example, a 20-unit throw peaks 5 units above the straight line.
		/// </summary>
		const float ARC_HEIGHT_RATE = 0.25f;	// 거리 대비 최고 높이

		Vector3 startPos;
		Vector3 endPos;
		float flightTime;
		float arcHeight;
		bool landed;

		protected override void OnStart()
		{
			startPos = CachedTransform.position;

			// The target is used when Aim is set or when there is no forward Distance to fall back
			// on.
			if (target != null && (actionData.Aim || actionData.Distance <= 0f))
			{
				endPos = target.CachedTransform.position;
			}
			else
			{
				Vector3 forward = CachedTransform.forward;
				forward.y = 0f;
				forward.Normalize();
				endPos = startPos + forward * actionData.Distance;
			}
			endPos = Util.GetGroundContact(endPos);

			Vector3 flat = endPos - startPos;
			flat.y = 0f;
			float distance = flat.magnitude;

			float speed = (actionData.Speed > 0f) ? actionData.Speed : DEFAULT_SPEED;
			// For example, 20 units at the default speed 10 gives 2 seconds; the 0.1 floor keeps
			// very short throws from dividing by zero.
			flightTime = Mathf.Max(0.1f, distance / speed);
			arcHeight = distance * ARC_HEIGHT_RATE;
			landed = false;
		}

		protected override void UpdateAction(float delta_time)
		{
			if (landed)
				return;

			// Progress is measured one step ahead, so the final frame lands exactly at t equals 1.
			float t = Mathf.Clamp01((elapsedTime + delta_time) / flightTime);

			Vector3 pos = Vector3.Lerp(startPos, endPos, t);
			// The 4t(1-t) curve is 0 at both ends and 1 at t equals 0.5, giving a peak of
			// arcHeight.
			pos.y += arcHeight * 4f * t * (1f - t);

			Vector3 move = pos - CachedTransform.position;
			if (move != Vector3.zero)
			{
				CachedTransform.forward = move.normalized;
			}
			CachedTransform.position = pos;

			if (t >= 1f)
			{
				landed = true;

				CheckHit(endPos, hitRadius);
				Finish();
			}
		}

		protected override bool IsExpired()
		{
			return false;
		}
	}
}
