/*
 * A shop product's buy count and its re-buy date.
 */
using System;

namespace BMNet
{
	public class ShopProductData
	{
		public int index;
		public int buy_count;
		public DateTime re_buy_date;
	}
}
