/*
 * Keeps the transcendence rows in load order and finds one by its index and level with a linear
 * scan.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 초월 테이블 (SystemData_Transcendence): 초월 인덱스와 단계로 찾는다
	/// </summary>
	public class TranscendenceDataMgr
	{
		private List<SDataTranscendence> dataList = new List<SDataTranscendence>();

		public void Initialize(SDataTranscendence[] data)
		{
			dataList.Clear();
			if (data != null)
				dataList.AddRange(data);
		}

		public SDataTranscendence Find(int index, int level)
		{
			// If a pair repeats, the first row matching both keys wins; with no match, List.Find
			// gives the element type's default.
			return dataList.Find(x => x.Index == index && x.Level == level);
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
