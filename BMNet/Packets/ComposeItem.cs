/*
 * Sends a main item, materials and sub items, all as ItemData. The answer echoes all three groups
 * and adds the composed item as full InventoryData plus the remaining gold.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_COMPOSE_ITEM_REQ
	public class Req_ComposeItem : RequestBase
	{
		public ItemData compose_main;
		public List<ItemData> compose_material;
		public List<ItemData> compose_sub;
	}

	// PROTOCOL_COMPOSE_ITEM_RES
	public class Res_ComposeItem : ResponseBase
	{
		public ItemData compose_main;
		public List<ItemData> compose_material;
		public List<ItemData> compose_sub;
		public InventoryData compose_result;
		public int remain_gold;
	}
}
