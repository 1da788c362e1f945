/*
 * Groups despair rows by floor (Name) into arrays sorted by QuestLevel and adds the floors to the
 * map in ascending floor order. GetAllDespair concatenates the arrays.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 절망의 탑 테이블 (SystemData_Despair): 층(Name)마다 리그(QuestLevel) 순 데이터
	/// </summary>
	public class DespairDataMgr
	{
		// 층, 리그 순 데이터
		public Dictionary<int, SDataDespair[]> dataList = new Dictionary<int, SDataDespair[]>();

		public void Initialize(SDataDespair[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// floors gathers the rows for each floor, while order records each floor number once,
			// in first-seen order, before it is sorted.
			Dictionary<int, List<SDataDespair>> floors = new Dictionary<int, List<SDataDespair>>();
			List<int> order = new List<int>();
			for (int i = 0; i < data.Length; i++)
			{
				List<SDataDespair> list = null;
				if (floors.TryGetValue(data[i].Name, out list) == false)
				{
					list = new List<SDataDespair>();
					floors.Add(data[i].Name, list);
					order.Add(data[i].Name);
				}
				list.Add(data[i]);
			}

			// Example: rows with Name 3, 1, 3 give order [3, 1], which sorts to [1, 3]; then floor
			// 3's two rows are sorted by QuestLevel.
			order.Sort();
			for (int i = 0; i < order.Count; i++)
			{
				List<SDataDespair> list = floors[order[i]];
				list.Sort((x, y) => x.QuestLevel.CompareTo(y.QuestLevel));
				dataList.Add(order[i], list.ToArray());
			}
		}

		/// <summary>
		/// 모든 층, 모든 리그의 데이터 (층 순)
		/// </summary>
		public List<SDataDespair> GetAllDespair()
		{
			List<SDataDespair> result = new List<SDataDespair>();
			// The result follows the enumeration order of dataList.Values; rows within a floor
			// stay in QuestLevel order.
			foreach (var floor in dataList.Values)
				result.AddRange(floor);
			return result;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
