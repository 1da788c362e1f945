/*
 * Names one item by inven_sn; the answer returns the item and the remaining gem.
 */
namespace BMNet
{
	// PROTOCOL_BUY_SHARD_SLOT_REQ
	public class Req_BuyShardSlot : RequestBase
	{
		public long inven_sn;
	}

	// PROTOCOL_BUY_SHARD_SLOT_RES
	public class Res_BuyShardSlot : ResponseBase
	{
		public InventoryData item_info;
		public int remain_gem;
	}
}
