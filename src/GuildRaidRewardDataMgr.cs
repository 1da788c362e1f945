/*
 * Keeps guild raid reward rows keyed by Index; Find returns null for an unknown index.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 길드 레이드 보상 테이블 (SystemData_GuildRaidReward)
	/// </summary>
	public class GuildRaidRewardDataMgr
	{
		private Dictionary<int, SDataGuildRaidReward> dataList = new Dictionary<int, SDataGuildRaidReward>();

		public void Initialize(SDataGuildRaidReward[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// A repeated Index overwrites the earlier row instead of throwing.
			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataGuildRaidReward Find(int index)
		{
			SDataGuildRaidReward data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}
	}
}
