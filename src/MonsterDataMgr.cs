/*
 * Keeps monster table rows keyed by Index. Initialize clears and refills the map, and a later row
 * with a repeated Index replaces the earlier one; Find returns null for an unknown index.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 몬스터 테이블 (SystemData_Monster)
	/// </summary>
	public class MonsterDataMgr
	{
		private Dictionary<int, SDataMonster> dataList = new Dictionary<int, SDataMonster>();

		public void Initialize(SDataMonster[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataMonster Find(int index)
		{
			SDataMonster data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}
	}
}
