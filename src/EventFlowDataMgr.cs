/*
 * Maps event flow rows by Index for lookup. A null array leaves the map empty, a duplicate index
 * keeps the last row, and Find returns null for an unknown index.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 이벤트 흐름(에피소드 연출) 테이블 (SystemData_EventFlow)
	/// </summary>
	public class EventFlowDataMgr
	{
		private Dictionary<int, SDataEventFlow> dataList = new Dictionary<int, SDataEventFlow>();

		public void Initialize(SDataEventFlow[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Index] = data[i];
		}

		public SDataEventFlow Find(int index)
		{
			SDataEventFlow data = null;
			dataList.TryGetValue(index, out data);
			return data;
		}
	}
}
