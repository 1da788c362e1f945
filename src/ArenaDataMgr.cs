/*
 * Holds the arena table keyed by match type. Initialize rebuilds it from an array, and Find
 * returns the row for a type, or null when there is none.
 */
using System.Collections.Generic;
using BMNet;

namespace Ire
{
	/// <summary>
	/// 아레나 테이블 (SystemData_Arena): 매치 타입별
	/// </summary>
	public class ArenaDataMgr
	{
		private Dictionary<MatchType, SDataArena> dataList = new Dictionary<MatchType, SDataArena>();

		public void Initialize(SDataArena[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Type] = data[i];
		}

		public SDataArena Find(MatchType type)
		{
			SDataArena data = null;
			dataList.TryGetValue(type, out data);
			return data;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
