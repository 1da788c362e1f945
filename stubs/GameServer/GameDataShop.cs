// Stand-in for the game's server: the shop's system data it reads (premiumshop and package bundles, and the item table).
using System.Collections.Generic;
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class GameData
	{
		// The black market's wares are the premiumshop rows of this category (no shop tab lists them).
		public const string BlackMarketCategory = "BLACKMARKET";

		// A premiumshop row (SystemData_PremiumShop), or null.
		public JsonNode ShopProduct(int index)
		{
			foreach (JsonNode row in Rows("premiumshop.telrenix", "SystemData_PremiumShop"))
			{
				if ((int?)row["Index"] == index)
					return row;
			}
			return null;
		}

		// The reward rows of a package product (SystemData_Package, one row per reward).
		public List<JsonNode> PackageRewards(int index)
		{
			List<JsonNode> rewards = new List<JsonNode>();
			foreach (JsonNode row in Rows("package.telrenix", "SystemData_Package"))
			{
				if ((int?)row["Index"] == index)
					rewards.Add(row);
			}
			return rewards;
		}

		// The indexes of the black market's wares, in index order.
		public List<int> BlackMarketWares()
		{
			List<int> wares = new List<int>();
			foreach (JsonNode row in Rows("premiumshop.telrenix", "SystemData_PremiumShop"))
			{
				if ((string)row["Category"] == BlackMarketCategory)
					wares.Add((int?)row["Index"] ?? 0);
			}
			wares.Sort();
			return wares;
		}

		public static TradeType TradeTypeOf(JsonNode value)
		{
			return Enum<TradeType>(value);
		}

		public static RewardType RewardTypeOf(JsonNode value)
		{
			return Enum<RewardType>(value);
		}

		public static ItemType ItemTypeOf(JsonNode value)
		{
			return Enum<ItemType>(value);
		}
	}
}
