/*
 * Request sends inven_index and buy_type as a TradeType enum; the response returns inven_index,
 * remain_gem and remain_gold.
 */
namespace BMNet
{
	// PROTOCOL_INVENTORY_SLOT_REQ
	public class Req_SetInventorySlot : RequestBase
	{
		public int inven_index;
		public TradeType buy_type;
	}

	// PROTOCOL_INVENTORY_SLOT_RES
	public class Res_SetInventorySlot : ResponseBase
	{
		public int inven_index;
		public int remain_gem;
		public int remain_gold;
	}
}
