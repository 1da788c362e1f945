/*
 * Keeps guild level rows keyed by Level so a level number finds its row, or null when none is
 * loaded.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 길드 레벨 테이블 (SystemData_GuildLevel)
	/// </summary>
	public class GuildLevelDataMgr
	{
		private Dictionary<int, SDataGuildLevel> dataList = new Dictionary<int, SDataGuildLevel>();

		public void Initialize(SDataGuildLevel[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// Assigning through the indexer, not Add, means a repeated Level keeps the last row
			// instead of throwing.
			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Level] = data[i];
		}

		public SDataGuildLevel Find(int level)
		{
			SDataGuildLevel data = null;
			dataList.TryGetValue(level, out data);
			return data;
		}
	}
}
