// Stand-in for the game's server: what an account keeps of the shop: the products it bought, the in-app orders granted, its black-market list.
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
	public partial class Account
	{
		public List<ShopProductData> ShopProducts = new List<ShopProductData>();
		public List<string> GrantedOrders = new List<string>();

		// The black market's wares on offer (premiumshop indexes), those already sold, when the list is drawn anew,
		// and how many lists were drawn so far.
		public List<int> BlackMarket = new List<int>();
		public List<int> BlackMarketSold = new List<int>();
		public DateTime BlackMarketEnd;
		public int BlackMarketDraws;

		// The account's purchase record of a product, or null when it never bought it.
		public ShopProductData Bought(int index)
		{
			return ShopProducts.Find(p => p.index == index);
		}

		// Counts one more purchase of a product; it can be bought again after its free timer (seconds).
		public ShopProductData RecordPurchase(int index, int freeTimer)
		{
			ShopProductData product = Bought(index);
			if (product == null)
			{
				product = new ShopProductData();
				product.index = index;
				ShopProducts.Add(product);
			}
			product.buy_count++;
			product.re_buy_date = DateTime.UtcNow.AddSeconds(freeTimer);
			return product;
		}

		// Takes a price in a currency; false (and nothing taken) when the account has too little.
		public bool Pay(TradeType type, int price)
		{
			switch (type)
			{
			case TradeType.GEM:
				if (Gem < price) return false;
				Gem -= price;
				return true;
			case TradeType.GOLD:
				if (Gold < price) return false;
				Gold -= price;
				return true;
			case TradeType.BONE:
			case TradeType.RELIC:
				if (Bone < price) return false;
				Bone -= price;
				return true;
			case TradeType.MILEAGE:
				if (Mileage < price) return false;
				Mileage -= price;
				return true;
			}
			return false;
		}
	}
}
