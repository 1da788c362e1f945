using System;
using UnityEngine;
using BMNet;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Package : SystemData_Base
	{
		[SerializeField]
		public SDataPackage[] data = null;
	}

	// 패키지 (한 인덱스에 보상별 행)
	[Serializable]
	public class SDataPackage
	{
		[SerializeField]
		public int Index;
		[SerializeField]
		public RewardType RewardType;
		[SerializeField]
		public int ItemIndex;
		[SerializeField]
		public int RewardAmount;
	}
}
