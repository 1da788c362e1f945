using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 대상을 쫓아가는 발사체. 날아가는 동안 대상 쪽으로 방향을 튼다.
	/// </summary>
	public class HommingAction : ShotAction
	{
		const float TURN_SPEED = 5f;

		protected override void Move(float delta_time)
		{
			if (target != null && target.IsTargetable())
			{
				Vector3 to_target = target.GetCenter() - CachedTransform.position;
				if (to_target != Vector3.zero)
				{
					CachedTransform.forward = Vector3.Slerp(CachedTransform.forward, to_target.normalized, Mathf.Clamp01(TURN_SPEED * delta_time));
				}
			}

			base.Move(delta_time);
		}
	}
}
