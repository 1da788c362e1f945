/*
 * Empty request; the response returns mileage_remain_sec and ShopProductData entries, the type
 * InAppPurchase also returns.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_MY_SHOP_INFO_REQ
	public class Req_MyShopInfo : RequestBase
	{
	}

	// PROTOCOL_MY_SHOP_INFO_RES
	public class Res_MyShopInfo : ResponseBase
	{
		public int mileage_remain_sec;
		public List<ShopProductData> product_data;
	}
}
