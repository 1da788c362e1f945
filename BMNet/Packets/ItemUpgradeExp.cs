/*
 * Request lists use_item entries; the response returns remain_exp as a long and result_item as
 * ItemData.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_ITEM_UPGRADE_EXP_REQ
	public class Req_ItemUpgradeExp : RequestBase
	{
		public List<ItemData> use_item;
	}

	// PROTOCOL_ITEM_UPGRADE_EXP_RES
	public class Res_ItemUpgradeExp : ResponseBase
	{
		public long remain_exp;
		public List<ItemData> result_item;
	}
}
