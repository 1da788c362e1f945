using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 애니메이터가 없는 오브젝트(부서지는 물건 등)의 애니메이션. 움직이지 않고, 파티클 더미만 쓴다.
	/// </summary>
	public class DummyAnimation : CharacterAnimation
	{
		public override bool IsUntouchable()
		{
			return false;
		}

		public override bool IsKnockdown()
		{
			return false;
		}

		public override void Die()
		{
			ClearAll();
		}
	}
}
