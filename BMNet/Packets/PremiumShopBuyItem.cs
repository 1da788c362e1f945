/*
 * Request sends index and an int device_type; the response returns get_data, reward_items, four
 * remaining balances and del_item, one ItemData that a missing key leaves null.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_PREMIUMSHOP_BUY_REQ
	public class Req_PremiumShopBuyItem : RequestBase
	{
		public int index;
		public int device_type;
	}

	// PROTOCOL_PREMIUMSHOP_BUY_RES
	public class Res_PremiumShopBuyItem : ResponseBase
	{
		public ShopProductData get_data;
		public List<InventoryData> reward_items;
		public int remain_gem;
		public int remain_gold;
		public int remain_bone;
		public int remain_mileage;
		public ItemData del_item;
	}
}
