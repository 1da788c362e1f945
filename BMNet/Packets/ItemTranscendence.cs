/*
 * Request sends item_main as InventoryData and item_material as ItemData_Transcendence entries;
 * the response returns item_result, item_material of the same element type, and remain_gold.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_ITEM_TRANSCENDENCE_REQ
	public class Req_ItemTranscendence : RequestBase
	{
		public InventoryData item_main;
		public List<ItemData_Transcendence> item_material;
	}

	// PROTOCOL_ITEM_TRANSCENDENCE_RES
	public class Res_ItemTranscendence : ResponseBase
	{
		public InventoryData item_result;
		public List<ItemData_Transcendence> item_material;
		public int remain_gold;
	}
}
