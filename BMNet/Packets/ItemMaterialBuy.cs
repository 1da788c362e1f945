/*
 * Request sends item_index and buy_count; the response returns itembuy_data with the remaining
 * gold and gem.
 */
namespace BMNet
{
	// PROTOCOL_ITEM_MATERIAL_BUY_REQ
	public class Req_ItemMaterialBuy : RequestBase
	{
		public int item_index;
		public int buy_count;
	}

	// PROTOCOL_ITEM_MATERIAL_BUY_RES
	public class Res_ItemMaterialBuy : ResponseBase
	{
		public InventoryData itembuy_data;
		public int remain_gold;
		public int remain_gem;
	}
}
