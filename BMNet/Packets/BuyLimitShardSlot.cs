/*
 * Names one item by inven_sn; the answer returns the updated item and a material list, with no
 * currency.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BUY_LIMIT_SLOT_REQ
	public class Req_BuyLimitShardSlot : RequestBase
	{
		public long inven_sn;
	}

	// PROTOCOL_BUY_LIMIT_SLOT_RES
	public class Res_BuyLimitShardSlot : ResponseBase
	{
		public InventoryData item_info;
		public List<ItemData> item_material;
	}
}
