/*
 * Maps each league to its despair rank reward row. Initialize rebuilds the map from an array, with
 * a later row for the same league replacing the earlier one, and Find returns null for a league
 * with no row.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 절망의 탑 리그 순위 보상 테이블 (SystemData_DespairRank)
	/// </summary>
	public class DespairRankDataMgr
	{
		private Dictionary<SalvationLeagueType, SDataDespairRank> dataList = new Dictionary<SalvationLeagueType, SDataDespairRank>();

		public void Initialize(SDataDespairRank[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].League] = data[i];
		}

		public SDataDespairRank Find(SalvationLeagueType league)
		{
			SDataDespairRank data = null;
			dataList.TryGetValue(league, out data);
			return data;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
