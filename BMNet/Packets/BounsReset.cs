/*
 * Sends the item and its materials as ItemData. The answer returns the item as full InventoryData,
 * the material list and the remaining gold.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_BONUSRESET_REQ
	public class Req_BounsReset : RequestBase
	{
		public ItemData bonusreset_item;
		public List<ItemData> bonusreset_material;
	}

	// PROTOCOL_BONUSRESET_RES
	public class Res_BounsReset : ResponseBase
	{
		public InventoryData bonusreset_item_result;
		public List<ItemData> bonusreset_material_result;
		public int remain_gold;
	}
}
