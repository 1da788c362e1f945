using UnityEngine;

namespace Ire
{
	/// <summary>
	/// 타겟팅(락온) 버튼. 누를 때마다 가까운 몬스터를 락온하고, 락온 중이면 다음 몬스터로 바꾼다.
	/// </summary>
	public class VirtualTargeting : VirtualInput
	{
		protected override void OnDown(Vector2 pos)
		{
			binding.Targeting();
		}
	}
}
