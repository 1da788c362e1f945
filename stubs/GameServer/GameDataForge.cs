// Stand-in for the game's server: the forge rows it reads from data/ (recipes, bonus passive upgrades, transcendence, skills, levels).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameData
	{
		// The recipe of that index (SystemData_Recipe), or null.
		public JsonNode Recipe(int index)
		{
			return Find("inventorydata.telrenix", "SystemData_Recipe", "Index", index);
		}

		// The bonus passive upgrade row of a skill at that point, or null.
		public JsonNode BonusPassiveUpgrade(int point)
		{
			return Find("inventorydata.telrenix", "SystemData_BonusPassiveUpgrade", "SkillPoint", point);
		}

		// The transcendence row of that index and level, or null.
		public JsonNode Transcendence(int index, int level)
		{
			foreach (JsonNode row in Rows("inventorydata.telrenix", "SystemData_Transcendence"))
			{
				if (Int(row, "Index") == index && Int(row, "Level") == level)
					return row;
			}
			return null;
		}

		// The player skills (SystemData_PlayerSkill) in their order.
		public List<JsonNode> Skills()
		{
			return new List<JsonNode>(Rows("defaultdata.telrenix", "SystemData_PlayerSkill"));
		}

		// The skill a player skill row is for (its SkillType's number).
		public static int SkillIndex(JsonNode row)
		{
			return (int)Enum<BMNet.SkillType>(row["Type"]);
		}

		// How an item row is bought (its BuyType).
		public static BMNet.TradeType BuyType(JsonNode row)
		{
			return Enum<BMNet.TradeType>(row["BuyType"]);
		}

		// The character level of that much EXP (SystemData_Player: the row whose End_Exp is still ahead), the last level past them all.
		public int Level(long exp)
		{
			int level = 1;
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Player"))
			{
				level = Int(row, "Level");
				if (exp < Int(row, "End_Exp"))
					break;
			}
			return level;
		}

		// The first row of a bundle's table whose field holds that value, or null.
		JsonNode Find(string bundle, string asset, string field, int value)
		{
			foreach (JsonNode row in Rows(bundle, asset))
			{
				if (Int(row, field) == value)
					return row;
			}
			return null;
		}
	}
}
