using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 서든데스 장판 - SuddenDeathController.EndSuddenDeath 로 없어질 때까지
	/// HoldTime / NumDot 간격으로 범위 안의 대상을 계속 때린다.
	/// </summary>
	public class SuddenDeathAction : ActionBase
	{
		float nextHitTime;

		protected override void OnStart()
		{
			nextHitTime = 0f;
		}

		protected override void UpdateAction(float delta_time)
		{
			if (elapsedTime < nextHitTime)
				return;

			int num_dot = Mathf.Max(1, actionData.NumDot);
			nextHitTime += Mathf.Max(0.1f, actionData.HoldTime / num_dot);

			// 간격마다 모두 한 번씩 다시 맞을 수 있습니다.
			hitCounts.Clear();
			CheckHit(CachedTransform.position, hitRadius);
		}

		protected override bool IsExpired()
		{
			return false;
		}
	}
}
