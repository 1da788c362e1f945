/*
 * Keeps the dungeon table rows as a list. Find returns the first row with a given Index, or null.
 * GetDungeonList returns a new list of every row in an area, empty when none match.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 던전 테이블 (SystemData_Dungeon)
	/// </summary>
	public class DungeonDataMgr
	{
		private List<SDataDungeon> dataList = new List<SDataDungeon>();

		public void Initialize(SDataDungeon[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		public SDataDungeon Find(int index)
		{
			return dataList.Find(x => x.Index == index);
		}

		/// <summary>
		/// 지역(탭)의 던전 목록
		/// </summary>
		public List<SDataDungeon> GetDungeonList(int area)
		{
			return dataList.FindAll(x => x.Area == area);
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
