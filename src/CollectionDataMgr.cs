/*
 * Keeps every collection row in one flat list and answers category queries by grouping rows by
 * Index. The groups keep the order in which each index first appears, and each group is sorted by
 * Grade.
 */
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 모험 행적(컬렉션 북) 테이블 (SystemData_Collection): 한 인덱스에 등급별 여러 행
	/// </summary>
	public class CollectionDataMgr
	{
		private List<SDataCollection> dataList = new List<SDataCollection>();

		public void Initialize(SDataCollection[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		/// <summary>
		/// 카테고리의 행적 목록 (인덱스마다 첫 등급)
		/// </summary>
		public List<SDataCollection> FindByCategory(ItemCategory category)
		{
			List<SDataCollection> result = new List<SDataCollection>();
			foreach (var pair in FindByCategoryDictionary(category))
				result.Add(pair.Value[0]);
			return result;
		}

		/// <summary>
		/// 카테고리의 행적: 인덱스, 등급 순 데이터
		/// </summary>
		public Dictionary<int, SDataCollection[]> FindByCategoryDictionary(ItemCategory category)
		{
			Dictionary<int, List<SDataCollection>> grades = new Dictionary<int, List<SDataCollection>>();
			// Records each index once, at its first row, so result is filled in table order.
			List<int> order = new List<int>();
			for (int i = 0, count = dataList.Count; i < count; i++)
			{
				SDataCollection data = dataList[i];
				if (data.Category != category)
					continue;

				List<SDataCollection> list = null;
				if (grades.TryGetValue(data.Index, out list) == false)
				{
					list = new List<SDataCollection>();
					grades.Add(data.Index, list);
					order.Add(data.Index);
				}
				list.Add(data);
			}

			Dictionary<int, SDataCollection[]> result = new Dictionary<int, SDataCollection[]>();
			for (int i = 0; i < order.Count; i++)
			{
				List<SDataCollection> list = grades[order[i]];
				list.Sort((x, y) => x.Grade.CompareTo(y.Grade));
				result.Add(order[i], list.ToArray());
			}
			return result;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
