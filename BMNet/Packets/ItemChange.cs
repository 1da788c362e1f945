/*
 * Request names an item by inven_sn and item_index; the response returns one inven_sn.
 */
namespace BMNet
{
	// PROTOCOL_ITEM_CHANGE_REQ
	public class Req_ItemChange : RequestBase
	{
		public long inven_sn;
		public int item_index;
	}

	// PROTOCOL_ITEM_CHANGE_RES
	public class Res_ItemChange : ResponseBase
	{
		public long inven_sn;
	}
}
