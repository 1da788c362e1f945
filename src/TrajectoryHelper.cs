using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 포물선 궤적 계산 (중력만 받는 발사체).
	/// </summary>
	public class TrajectoryHelper : MonoBehaviour
	{
		const float GRAVITY = 9.81f;

		/// <summary>
		/// from 에서 angle 도 위로 쏘아 target 에 닿는 속도.
		/// </summary>
		public Vector3 GetVelocityWithAngleAndTarget(Transform from, Vector3 target, float angle)
		{
			float gravity = GRAVITY;

			Vector3 origin = from.position;
			Vector3 flat = target - origin;
			float height = flat.y;
			flat.y = 0f;

			float distance = flat.magnitude;
			if (distance <= 0f)
				return Vector3.zero;

			float rad = angle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(rad);
			float tan = Mathf.Sin(rad) / cos;

			// y = x tan(a) - g x^2 / (2 v^2 cos^2(a))
			float denominator = 2f * cos * cos * (distance * tan - height);
			if (denominator <= 0f)
				return Vector3.zero;

			float speed = Mathf.Sqrt(gravity * distance * distance / denominator);

			Vector3 dir = flat.normalized;
			return dir * (speed * cos) + Vector3.up * (speed * Mathf.Sin(rad));
		}

		/// <summary>
		/// 속도 velocity 로 start_y 높이에서 쏜 발사체가 target_y 높이에 (내려오며) 닿는 시간.
		/// </summary>
		public float TimeToReachTarget(Vector3 velocity, float angle, float start_y, float target_y)
		{
			float gravity = GRAVITY;

			float vy = velocity.y;
			float drop = start_y - target_y;

			// target_y = start_y + vy t - g t^2 / 2
			float discriminant = vy * vy + 2f * gravity * drop;
			if (discriminant < 0f)
				return 0f;

			return (vy + Mathf.Sqrt(discriminant)) / gravity;
		}
	}
}
