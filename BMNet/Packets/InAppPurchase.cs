/*
 * Request sends a byte device_type and four strings, SKU, message_json, receipt_bytes and
 * signature; the response returns SKU again with the product, an item list and four remaining
 * balances.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_IN_APP_PURCHASE_REQ
	public class Req_InAppPurchase : RequestBase
	{
		public byte device_type;
		public string SKU;
		public string message_json;
		public string receipt_bytes;
		public string signature;
	}

	// PROTOCOL_IN_APP_PURCHASE_RES
	public class Res_InAppPurchase : ResponseBase
	{
		public string SKU;
		public ShopProductData get_data;
		public List<InventoryData> items;
		public int remain_gem;
		public int remain_gold;
		public int remain_bone;
		public int remain_mileage;
	}
}
