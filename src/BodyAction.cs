using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 무기나 몸에 붙어서 닿는 대상을 때리는 액션.
	/// 애니메이션 이벤트의 StartBodyAction ~ EndBodyAction 동안 (HoldTime 이 있으면 그 시간 동안) 유지된다.
	/// </summary>
	public class BodyAction : ActionBase
	{
		protected override bool IsAttached
		{
			get { return true; }
		}

		protected override bool IsExpired()
		{
			if (actionData.HoldTime <= 0f)
				return false;

			return base.IsExpired();
		}
	}
}
