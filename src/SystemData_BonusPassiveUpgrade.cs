using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_BonusPassiveUpgrade : SystemData_Base
	{
		[SerializeField]
		public SDataBonusPassiveUpgrade[] data = null;
	}

	// 보너스 패시브 강화
	[Serializable]
	public class SDataBonusPassiveUpgrade
	{
		// 현재 스킬 포인트
		[SerializeField]
		public int SkillPoint;
		[SerializeField]
		public int Gem;
		// 재료 (첫번째가 주 재료)
		[SerializeField]
		public Material[] Materials;

		[Serializable]
		public class Material
		{
			public int Index;
			public int Amount;
		}
	}
}
