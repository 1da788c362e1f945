using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 원정(캠프 건물) 테이블 (SystemData_Expedition): 인덱스와 레벨로 찾는다
	/// </summary>
	public class ExpeditionDataMgr
	{
		private List<SDataExpedition> dataList = new List<SDataExpedition>();
		// 기본 데이터의 테이블: 약탈 레벨이 읽은 테이블을 지우면(Clear) 캠프는 이것으로 돌아간다
		private SDataExpedition[] defaults;

		public void Initialize(SDataExpedition[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		public void InitializeDefault(SDataExpedition[] data)
		{
			defaults = data;
			Initialize(data);
		}

		public SDataExpedition Find(int index, int level)
		{
			return dataList.Find(x => x.Index == index && x.Level == level);
		}

		public void Clear()
		{
			Initialize(defaults);
		}
	}
}
