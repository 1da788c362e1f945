using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 길드 순위 보상 테이블 (SystemData_GuildRank)
	/// </summary>
	public class GuildRankDataMgr
	{
		private List<SDataGuildRank> dataList = new List<SDataGuildRank>();

		public void Initialize(SDataGuildRank[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		/// <summary>
		/// 순위가 속한 구간의 보상
		/// </summary>
		public SDataGuildRank Find(int rank)
		{
			return dataList.Find(x => x.MinRank <= rank && rank <= x.MaxRank);
		}
	}
}
