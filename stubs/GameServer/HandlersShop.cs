// Stand-in for the game's server: the premium shop (bought with gold, gem, bone or mileage, or paid in the store) and the black market.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class Handlers
	{
		// The items that stand for gold and gem (the client's item table), whose prices the revivals ask.
		const int GoldItem = 95000;
		const int GemItem = 95001;
		// A store product id is this prefix and the shop index (the client's InAppPurchaseMgr).
		const string StoreProductPrefix = "com.mivafen.ire.";
		// The black market offers this many wares at a time, draws a new list after this period, or at once for this many gem.
		const int BlackMarketWareCount = 3;
		static readonly TimeSpan BlackMarketPeriod = TimeSpan.FromHours(6);
		const int BlackMarketRefreshGem = 50;

		// What the account bought, and the time left of the mileage period (it ends with the month).
		ResponseBase MyShopInfo(Session session, Req_MyShopInfo req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			DateTime now = DateTime.UtcNow;
			DateTime periodEnd = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);

			Res_MyShopInfo res = new Res_MyShopInfo();
			res.mileage_remain_sec = (int)(periodEnd - now).TotalSeconds;
			res.product_data = account.ShopProducts;
			return res;
		}

		// A shop product, or a ware of the account's black-market list, bought with the currency its row names.
		ResponseBase PremiumShopBuyItem(Session session, Req_PremiumShopBuyItem req)
		{
			Account account = Character(session);
			JsonNode product = data.ShopProduct(req.index);
			if (account == null || product == null)
				return Refuse();

			TradeType buyType = GameData.TradeTypeOf(product["BuyType"]);
			bool ware = (string)product["Category"] == GameData.BlackMarketCategory;
			if (buyType == TradeType.CASH || ((bool?)product["Sell"] ?? false) == false)
				return Refuse();
			if (ware && (!account.BlackMarket.Contains(req.index) || account.BlackMarketSold.Contains(req.index)))
				return Refuse(SERVER_ERROR.SOLD_OUT);

			int limit = (int?)product["LimitBuyCount"] ?? 0;
			ShopProductData bought = account.Bought(req.index);
			if (limit > 0 && bought != null && bought.buy_count >= limit)
				return Refuse(SERVER_ERROR.SOLD_OUT);

			if (!account.Pay(buyType, (int)Math.Ceiling((double?)product["BuyPrice"] ?? 0)))
				return Refuse(SERVER_ERROR.NO_MATERIAL);

			Res_PremiumShopBuyItem res = new Res_PremiumShopBuyItem();
			res.reward_items = GiveProduct(account, product);
			res.get_data = account.RecordPurchase(req.index, (int?)product["FreeTimer"] ?? 0);
			if (ware)
				account.BlackMarketSold.Add(req.index);
			res.remain_gem = account.Gem;
			res.remain_gold = account.Gold;
			res.remain_bone = account.Bone;
			res.remain_mileage = account.Mileage;
			res.del_item = null;
			return res;
		}

		// A store purchase the client reports paid: granted once per order, for the store product of that shop index.
		ResponseBase InAppPurchase(Session session, Req_InAppPurchase req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			int index;
			JsonNode product = int.TryParse(req.SKU, out index) ? data.ShopProduct(index) : null;
			JsonObject receipt = null;
			try
			{
				receipt = JsonNode.Parse(req.message_json ?? string.Empty) as JsonObject;
			}
			catch (System.Text.Json.JsonException)
			{
			}
			string orderId = receipt == null ? null : (string)receipt["orderId"];
			if (product == null || GameData.TradeTypeOf(product["BuyType"]) != TradeType.CASH || receipt == null
				|| (string)receipt["productId"] != StoreProductPrefix + req.SKU || string.IsNullOrEmpty(orderId) || account.GrantedOrders.Contains(orderId))
				return Refuse(SERVER_ERROR.PURCHASE_FAIL);

			account.GrantedOrders.Add(orderId);
			Res_InAppPurchase res = new Res_InAppPurchase();
			res.SKU = req.SKU;
			res.items = GiveProduct(account, product);
			res.get_data = account.RecordPurchase(index, (int?)product["FreeTimer"] ?? 0);
			res.remain_gem = account.Gem;
			res.remain_gold = account.Gold;
			res.remain_bone = account.Bone;
			res.remain_mileage = account.Mileage;
			return res;
		}

		// The account's black-market list, less the wares sold; a new one is drawn when none is on or its period is over.
		ResponseBase BlackMarketList(Session session, Req_BlackMarketList req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();

			if (account.BlackMarket.Count == 0 || DateTime.UtcNow >= account.BlackMarketEnd)
				DrawBlackMarket(account);

			Res_BlackMarketList res = new Res_BlackMarketList();
			res.remaind_sec = (float)Math.Max(0, (account.BlackMarketEnd - DateTime.UtcNow).TotalSeconds);
			res.data = new List<BlackMarketDataRow>();
			foreach (int index in account.BlackMarket)
			{
				if (!account.BlackMarketSold.Contains(index))
					res.data.Add(new BlackMarketDataRow { Index = index });
			}
			return res;
		}

		// A new black-market list at once, for gem.
		ResponseBase BlackMarketRefresh(Session session, Req_BlackMarketRefresh req)
		{
			Account account = Character(session);
			if (account == null)
				return Refuse();
			if (!account.Pay(TradeType.GEM, BlackMarketRefreshGem))
				return Refuse(SERVER_ERROR.NO_MATERIAL);

			DrawBlackMarket(account);
			Res_BlackMarketRefresh res = new Res_BlackMarketRefresh();
			res.remaind_gem = account.Gem;
			return res;
		}

		static ResponseBase Refuse(SERVER_ERROR error)
		{
			return new ResponseBase { error_code = (int)error };
		}

		// The next wares in turn (no dice: each list takes the wares that follow the last one's).
		void DrawBlackMarket(Account account)
		{
			List<int> wares = data.BlackMarketWares();
			int count = Math.Min(BlackMarketWareCount, wares.Count);
			account.BlackMarket.Clear();
			account.BlackMarketSold.Clear();
			for (int i = 0; i < count; i++)
				account.BlackMarket.Add(wares[(account.BlackMarketDraws * count + i) % wares.Count]);
			account.BlackMarketDraws++;
			account.BlackMarketEnd = DateTime.UtcNow + BlackMarketPeriod;
		}

		// Gives what a product holds (its item, or each reward of its package) and its mileage; returns what came.
		List<InventoryData> GiveProduct(Account account, JsonNode product)
		{
			List<InventoryData> came = new List<InventoryData>();
			if (GameData.RewardTypeOf(product["RewardType"]) == RewardType.package)
			{
				foreach (JsonNode reward in data.PackageRewards((int?)product["Index"] ?? 0))
				{
					if (GameData.RewardTypeOf(reward["RewardType"]) == RewardType.ITEM)
						came.AddRange(GiveItem(account, (int?)reward["ItemIndex"] ?? 0, (int?)reward["RewardAmount"] ?? 0));
				}
			}
			else if (GameData.RewardTypeOf(product["RewardType"]) == RewardType.ITEM)
			{
				came.AddRange(GiveItem(account, (int?)product["RewardIndex"] ?? 0, (int?)product["RewardAmount"] ?? 0));
			}
			account.Mileage += (int?)product["Mileage"] ?? 0;
			return came;
		}

		// Gives count of an item: a currency item adds to that currency, an item that stacks joins its stack (up to
		// its most), any other comes one by one. What came has get_item_count set to how many came.
		List<InventoryData> GiveItem(Account account, int itemIndex, int count)
		{
			List<InventoryData> came = new List<InventoryData>();
			JsonNode item = data.Item(itemIndex);
			if (item == null || count <= 0)
				return came;

			if (GameData.Category(item) == ItemCategory.CURRENCY)
			{
				AddCurrency(account, (string)item["Localize"], count);
				came.Add(Came(new InventoryData { item_index = itemIndex, item_count = count }, count));
				return came;
			}

			int type = (int)GameData.ItemTypeOf(item["Type"]);
			int most = (int?)item["MaxCount"] ?? 1;
			if (most > 1)
			{
				InventoryData stack = account.Inventory.Find(i => i.item_index == itemIndex) ?? account.AddItem(itemIndex, type, 0);
				stack.item_count = Math.Min(most, stack.item_count + count);
				came.Add(Came(stack, count));
				return came;
			}
			for (int i = 0; i < count; i++)
				came.Add(Came(account.AddItem(itemIndex, type, 1), 1));
			return came;
		}

		// The answer's copy of an inventory item, with how many of it came.
		static InventoryData Came(InventoryData item, int count)
		{
			InventoryData copy = new InventoryData();
			copy.inven_sn = item.inven_sn;
			copy.item_index = item.item_index;
			copy.item_type = item.item_type;
			copy.item_count = item.item_count;
			copy.get_item_count = count;
			copy.items_skill = item.items_skill ?? new List<SkillData>();
			copy.items_socket = item.items_socket ?? new List<SocketData>();
			return copy;
		}
	}
}
