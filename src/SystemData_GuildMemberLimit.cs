using System;
using UnityEngine;

namespace Ire
{
	// 테이블 초기화할 때 참조될 타입
	[Serializable]
	public class SystemData_GuildMemberLimit : SystemData_Base
	{
		[SerializeField]
		public SDataGuildMemberLimit[] data = null;
	}

	// 길드 인원 확장
	[Serializable]
	public class SDataGuildMemberLimit
	{
		[SerializeField]
		public int MemberLimit;
		// 다음 단계로 확장하는 비용
		[SerializeField]
		public int GuildCoin;
	}
}
