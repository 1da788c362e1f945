/*
 * Request lists items as ItemData; the response returns remain_gold and remain_item, also an
 * ItemData list.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_ITEM_SELL_REQ
	public class Req_ItemSell : RequestBase
	{
		public List<ItemData> items;
	}

	// PROTOCOL_ITEM_SELL_RES
	public class Res_ItemSell : ResponseBase
	{
		public int remain_gold;
		public List<ItemData> remain_item;
	}
}
