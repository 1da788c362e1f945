/*
 * Holds one corrupt-hunt table row per league, keyed by SalvationLeagueType. Initialize rebuilds
 * the map from an array, and Find returns the row for a league, or null when none was loaded.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 구원(타락자 사냥) 리그 테이블 (SystemData_CorruptHunt)
	/// </summary>
	public class CorruptHuntDataMgr
	{
		private Dictionary<SalvationLeagueType, SDataCorruptHunt> dataList = new Dictionary<SalvationLeagueType, SDataCorruptHunt>();

		public void Initialize(SDataCorruptHunt[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// If two rows share a league, the later row overwrites the earlier one.
			for (int i = 0; i < data.Length; i++)
				dataList[data[i].League] = data[i];
		}

		public SDataCorruptHunt Find(SalvationLeagueType league)
		{
			SDataCorruptHunt data = null;
			dataList.TryGetValue(league, out data);
			return data;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
