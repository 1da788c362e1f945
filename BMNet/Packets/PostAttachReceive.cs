/*
 * Request names one post by post_sn; the response returns a PostData list, an InventoryData list
 * and the remaining gem, gold, bone and mileage, the four balances InAppPurchase also returns.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_POST_ATTACH_RECEIVE_REQ
	public class Req_PostAttachReceive : RequestBase
	{
		public long post_sn;
	}

	// PROTOCOL_POST_ATTACH_RECEIVE_RES
	public class Res_PostAttachReceive : ResponseBase
	{
		public List<PostData> post_list;
		public List<InventoryData> item_list;
		public int remain_gem;
		public int remain_gold;
		public int remain_bone;
		public int remain_mileage;
	}
}
