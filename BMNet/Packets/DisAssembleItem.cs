/*
 * Sends items as ItemData. The answer returns the gained items in full, the removed items as
 * ItemData and the remaining gold.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_DISASSEMBLE_ITEM_REQ
	public class Req_DisAssembleItem : RequestBase
	{
		public List<ItemData> items;
	}

	// PROTOCOL_DISASSEMBLE_ITEM_RES
	public class Res_DisAssembleItem : ResponseBase
	{
		public List<InventoryData> items_get;
		public List<ItemData> items_remove;
		public int remain_gold;
	}
}
