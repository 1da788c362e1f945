using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입 (플레이어 / 몬스터 액션)
	[Serializable]
	public class SystemData_Action : SystemData_Base
	{
		[SerializeField]
		public SDataAction[] data = null;
	}
}
