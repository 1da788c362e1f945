using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_GuildLevel : SystemData_Base
	{
		[SerializeField]
		public SDataGuildLevel[] data = null;
	}

	// 길드 레벨
	[Serializable]
	public class SDataGuildLevel
	{
		[SerializeField]
		public int Level;
		// 보유 가능한 길드 코인
		[SerializeField]
		public int LimitGuildCoin;
	}
}
