using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 길드 인원 확장 테이블 (SystemData_GuildMemberLimit)
	/// </summary>
	public class GuildMemberLimitDataMgr
	{
		// 인원 오름차순
		private List<SDataGuildMemberLimit> dataList = new List<SDataGuildMemberLimit>();

		public void Initialize(SDataGuildMemberLimit[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			dataList.AddRange(data);
			dataList.Sort((x, y) => x.MemberLimit.CompareTo(y.MemberLimit));
		}

		/// <summary>
		/// 현재 인원 제한의 데이터
		/// </summary>
		public SDataGuildMemberLimit Find(int member_limit)
		{
			return dataList.Find(x => x.MemberLimit == member_limit);
		}

		/// <summary>
		/// 다음 단계 인원 제한의 데이터 (마지막이면 null)
		/// </summary>
		public SDataGuildMemberLimit FindNext(int member_limit)
		{
			return dataList.Find(x => x.MemberLimit > member_limit);
		}
	}
}
