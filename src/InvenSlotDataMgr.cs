/*
 * Keeps inventory slot expansion rows keyed by Num, the expansion step; lookups return null for an
 * unknown step.
 */
using System.Collections.Generic;

namespace Ire
{
	/// <summary>
	/// 인벤토리 슬롯 확장 테이블 (SystemData_InventorySlot)
	/// </summary>
	public class InvenSlotDataMgr
	{
		private Dictionary<int, SDataInventorySlot> dataList = new Dictionary<int, SDataInventorySlot>();

		public void Initialize(SDataInventorySlot[] data)
		{
			dataList.Clear();
			if (data == null)
				return;

			for (int i = 0; i < data.Length; i++)
				dataList[data[i].Num] = data[i];
		}

		/// <summary>
		/// 확장 단계로 조회
		/// </summary>
		public SDataInventorySlot Find(int num)
		{
			SDataInventorySlot data = null;
			dataList.TryGetValue(num, out data);
			return data;
		}

		/// <summary>
		/// Empties the table, so Find returns null for every step until Initialize runs again.
		/// </summary>
		public void Clear()
		{
			dataList.Clear();
		}
	}
}
