/*
 * Request names an item, a byte shard slot and the shard by its own inven_sn and item_index; the
 * response returns the item, remain_shard as ItemData and remain_gold.
 */
namespace BMNet
{
	// PROTOCOL_ITEM_ENCHANT_REG_REQ
	public class Req_ItemEnchantReg : RequestBase
	{
		public long inven_sn;
		public int item_index;
		public byte shard_slot_num;
		public long shard_inven_sn;
		public int shard_item_index;
	}

	// PROTOCOL_ITEM_ENCHANT_REG_RES
	public class Res_ItemEnchantReg : ResponseBase
	{
		public InventoryData remain_item;
		public ItemData remain_shard;
		public int remain_gold;
	}
}
