/*
 * Request names an item by inven_sn and item_index with level_point and ugr_stone entries; the
 * response returns upgrade_item, remain_stone and remain_gold.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_ITEM_UPGRADE_REQ
	public class Req_ItemUpgrade : RequestBase
	{
		public long inven_sn;
		public int item_index;
		public int level_point;
		public List<ItemData> ugr_stone;
	}

	// PROTOCOL_ITEM_UPGRADE_RES
	public class Res_ItemUpgrade : ResponseBase
	{
		public InventoryData upgrade_item;
		public List<ItemData> remain_stone;
		public int remain_gold;
	}
}
