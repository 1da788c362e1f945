/*
 * Groups guild raid rows by raid index into arrays sorted by difficulty, then finds one row by
 * raid index and difficulty, returning null when either is absent.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 길드 레이드 테이블 (SystemData_GuildRaid)
	/// </summary>
	public class GuildRaidDataMgr
	{
		// 레이드 인덱스, 난이도 순 데이터
		public Dictionary<int, SDataGuildRaid[]> dataList = new Dictionary<int, SDataGuildRaid[]>();

		public void Initialize(SDataGuildRaid[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// The order list keeps each raid index in first-seen order, so the final dictionary is
			// filled in the order the rows arrived.
			Dictionary<int, List<SDataGuildRaid>> raids = new Dictionary<int, List<SDataGuildRaid>>();
			List<int> order = new List<int>();
			for (int i = 0; i < data.Length; i++)
			{
				List<SDataGuildRaid> list = null;
				if (raids.TryGetValue(data[i].RaidIndex, out list) == false)
				{
					list = new List<SDataGuildRaid>();
					raids.Add(data[i].RaidIndex, list);
					order.Add(data[i].RaidIndex);
				}
				list.Add(data[i]);
			}

			for (int i = 0; i < order.Count; i++)
			{
				List<SDataGuildRaid> list = raids[order[i]];
				list.Sort((x, y) => x.Difficulty.CompareTo(y.Difficulty));
				dataList.Add(order[i], list.ToArray());
			}
		}

		/// <summary>
		/// 레이드 인덱스, 난이도(1부터)로 조회
		/// </summary>
		public SDataGuildRaid Find(int raid_index, int difficulty)
		{
			SDataGuildRaid[] raids = null;
			if (dataList.TryGetValue(raid_index, out raids) == false)
				return null;

			// Find matches the exact Difficulty value, so with only difficulties 1 and 3 loaded, a
			// request for 2 returns null.
			for (int i = 0; i < raids.Length; i++)
			{
				if (raids[i].Difficulty == difficulty)
					return raids[i];
			}
			return null;
		}
	}
}
