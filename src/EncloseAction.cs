using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 캐릭터 주변을 감싸는 범위 공격 (Target.ToMe 이면 자신에게 거는 효과).
	/// </summary>
	public class EncloseAction : ActionBase
	{
		protected override bool IsAttached
		{
			get { return true; }
		}

		protected override void OnStart()
		{
			// 거리가 정해져 있으면 그 거리가 범위
			if (actionData.Distance > 0f)
			{
				hitRadius = actionData.Distance;
			}
		}
	}
}
