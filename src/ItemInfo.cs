/*
 * Holds one inventory item's table data, equip slot, id and count; UseItem reads the category but
 * always returns false.
 */
using BMNet;

namespace Ire
{
	public class ItemInfo
	{
		public SDataItem itemData = null;
		public EquipSlot equipSlot = EquipSlot.None;
		public long guid = -1;
		public int count;

		// 인벤토리에 존재하는 아이템.
		public ItemInfo(long guid, SDataItem item_data, int _count)
		{
			itemData = item_data;
			equipSlot = EquipSlot.None;
			this.guid = guid;
			count = _count;
		}


		public bool UseItem()
		{ 
			ItemCategory cate = itemData.Category;
			return false;
		}

	}
}
