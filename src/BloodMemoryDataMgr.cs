/*
 * Holds the blood memory table keyed by Index. Initialize rebuilds it, and Find returns the row,
 * or null for an unknown index.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 핏빛 기억 테이블 (SystemData_BloodMemory)
	/// </summary>
	public class BloodMemoryDataMgr
	{
		private Dictionary<int, SDataBloodMemory> dataList = new Dictionary<int, SDataBloodMemory>();

		public void Initialize(SDataBloodMemory[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataBloodMemory Find(int index)
		{
			SDataBloodMemory data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
