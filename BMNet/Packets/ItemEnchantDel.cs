/*
 * Request names an item and a shard slot by byte shard_slot_num with shard_item_index; the
 * response returns remain_item, new_shard and remain_gem.
 */
namespace BMNet
{
	// PROTOCOL_ITEM_ENCHANT_DEL_REQ
	public class Req_ItemEnchantDel : RequestBase
	{
		public long inven_sn;
		public int item_index;
		public int shard_item_index;
		public byte shard_slot_num;
	}

	// PROTOCOL_ITEM_ENCHANT_DEL_RES
	public class Res_ItemEnchantDel : ResponseBase
	{
		public InventoryData remain_item;
		public InventoryData new_shard;
		public int remain_gem;
	}
}
