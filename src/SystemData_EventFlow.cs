using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_EventFlow : SystemData_Base
	{
		[SerializeField]
		public SDataEventFlow[] data = null;
	}

	// 이벤트 흐름 (에피소드 연출)
	[Serializable]
	public class SDataEventFlow
	{
		[SerializeField]
		public int Index;
	}
}
