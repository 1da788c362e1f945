using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_Localize : SystemData_Base
	{
		[SerializeField]
		public SDataLocalize[] data = null;
	}

	// 로컬라이즈 (키, 이름, 내용, 툴팁)
	[Serializable]
	public class SDataLocalize
	{
		[SerializeField]
		public string Key;
		[SerializeField]
		public string Name;
		[SerializeField]
		public string Contents;
		[SerializeField]
		public string Tooltip;
	}
}
