using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 원정(캠프 건물) 테이블 (SystemData_Expedition): 인덱스와 레벨로 찾는다
	/// </summary>
	public class ExpeditionDataMgr
	{
		private List<SDataExpedition> dataList = new List<SDataExpedition>();

		public void Initialize(SDataExpedition[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		public SDataExpedition Find(int index, int level)
		{
			return dataList.Find(x => x.Index == index && x.Level == level);
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
