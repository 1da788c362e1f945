/*
 * Keeps the crack table rows as a list in input order. Find does a linear search by Index and
 * returns the first match, or null.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 시공의 틈 테이블 (SystemData_Crack)
	/// </summary>
	public class CrackDataMgr
	{
		public List<SDataCrack> dataList = new List<SDataCrack>();

		public void Initialize(SDataCrack[] data)
		{
			dataList.Clear();
			// A null array just leaves the list empty.
			if (data != null)
				dataList.AddRange(data);
		}

		public SDataCrack Find(int index)
		{
			return dataList.Find(x => x.Index == index);
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
