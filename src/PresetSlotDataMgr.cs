/*
 * Keys preset slot rows by Num, rebuilt by Initialize and emptied by Clear.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 프리셋 슬롯 테이블 (SystemData_PresetSlot)
	/// </summary>
	public class PresetSlotDataMgr
	{
		private Dictionary<int, SDataPresetSlot> dataList = new Dictionary<int, SDataPresetSlot>();

		public void Initialize(SDataPresetSlot[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			// Rows sharing a Num overwrite, so the last one stays.
			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Num] = data[i];
		}

		public void Clear()
		{
			dataList.Clear();
		}
	}
}
