/*
 * Request names one inventory entry by a long inven_sn and item_index; the response returns
 * remain_item, get_item and remain_gold.
 */
namespace BMNet
{
	// PROTOCOL_GET_ITEM_IN_BOX_REQ
	public class Req_GetIteminBox : RequestBase
	{
		public long inven_sn;
		public int item_index;
	}

	// PROTOCOL_GET_ITEM_IN_BOX_RES
	public class Res_GetIteminBox : ResponseBase
	{
		public ItemData remain_item;
		public InventoryData get_item;
		public int remain_gold;
	}
}
