// Stand-in for the game's server: the system data it reads, from the same data/ bundles (JSON) the client loads.
using System;
using System.IO;
using BMNet;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameData
	{
		readonly string folder;

		GameData(string folder)
		{
			this.folder = folder;
		}

		// The repository's data/ folder: the first data/ found going up from the program's folder.
		public static GameData Load()
		{
			for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "data");
				if (Directory.Exists(candidate))
					return new GameData(candidate);
			}
			return new GameData(Path.Combine(Directory.GetCurrentDirectory(), "data"));
		}

		// The rows ("data") of an asset of a bundle, e.g. Rows("defaultdata.telrenix", "SystemData_Item"); empty when data/ lacks them.
		JsonArray Rows(string bundle, string asset)
		{
			string path = Path.Combine(folder, bundle + ".json");
			if (!File.Exists(path))
				return new JsonArray();
			JsonObject assets = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			JsonObject table = assets[asset] as JsonObject;
			JsonArray rows = table == null ? null : table["data"] as JsonArray;
			return rows ?? new JsonArray();
		}

		// The item a new character of that weapon type starts with: the lowest-grade, lowest-index weapon row of the type,
		// or item 1000 + type when data/ has none.
		public int StartingWeapon(ItemType weapon)
		{
			int best = 1000 + (int)weapon, bestGrade = int.MaxValue;
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Item"))
			{
				if (Enum<ItemCategory>(row["Category"]) != ItemCategory.CATEGORY_WEAPON || Enum<ItemType>(row["Type"]) != weapon)
					continue;
				int index = (int?)row["Index"] ?? 0;
				int grade = (int?)row["Grade"] ?? 0;
				if (grade < bestGrade || (grade == bestGrade && index < best))
				{
					best = index;
					bestGrade = grade;
				}
			}
			return best;
		}

		// The first item row (lowest index) of an armour slot's type (head, top, bottom, gloves, boots), or 0.
		public int FirstArmour(ItemType slot)
		{
			int first = 0;
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Item"))
			{
				int index = (int?)row["Index"] ?? 0;
				if (Enum<ItemCategory>(row["Category"]) == ItemCategory.Armor && Enum<ItemType>(row["Type"]) == slot && (first == 0 || index < first))
					first = index;
			}
			return first;
		}

		// The first step (lowest Num) of a slot table of inventorydata (SystemData_InventorySlot, SystemData_PresetSlot); fallback when data/ has none.
		public int FirstSlot(string asset, int fallback)
		{
			int first = int.MaxValue;
			foreach (JsonNode row in Rows("inventorydata.telrenix", asset))
				first = Math.Min(first, (int?)row["Num"] ?? 0);
			return first == int.MaxValue ? fallback : first;
		}

		// The monster row of that index (defaultdata's SystemData_Monster), or null.
		public JsonNode Monster(int index)
		{
			return Find("defaultdata.telrenix", "SystemData_Monster", "Index", index);
		}

		// The item row of that index (defaultdata's SystemData_Item), or null.
		public JsonNode Item(int index)
		{
			return Find("defaultdata.telrenix", "SystemData_Item", "Index", index);
		}

		// An int field of an item row (0 when absent), and its category and type.
		public static int Int(JsonNode row, string field)
		{
			return row == null ? 0 : (int?)row[field] ?? 0;
		}

		public static ItemCategory Category(JsonNode row)
		{
			return row == null ? ItemCategory.UNKNOWN : Enum<ItemCategory>(row["Category"]);
		}

		public static ItemType Type(JsonNode row)
		{
			return row == null ? ItemType.None : Enum<ItemType>(row["Type"]);
		}

		// The row of a slot table of inventorydata with that Num (SystemData_InventorySlot, SystemData_PresetSlot), or null.
		public JsonNode Slot(string asset, int num)
		{
			foreach (JsonNode row in Rows("inventorydata.telrenix", asset))
			{
				if ((int?)row["Num"] == num)
					return row;
			}
			return null;
		}

		// The camp's buildings a new character has (SystemData_Expedition): each building at its first level, its first run
		// (PlayTime seconds) just started.
		public System.Collections.Generic.List<ExpeditionInfo> FirstExpeditions()
		{
			var first = new System.Collections.Generic.SortedDictionary<int, JsonNode>();
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Expedition"))
			{
				int index = (int?)row["Index"] ?? 0;
				JsonNode known;
				if (!first.TryGetValue(index, out known) || ((int?)row["Level"] ?? 0) < ((int?)known["Level"] ?? 0))
					first[index] = row;
			}
			var list = new System.Collections.Generic.List<ExpeditionInfo>();
			foreach (var pair in first)
			{
				int time = (int?)pair.Value["PlayTime"] ?? 0;
				list.Add(new ExpeditionInfo { expedition_index = pair.Key, expedition_level = (int?)pair.Value["Level"] ?? 0,
					plunder_name = string.Empty, total_sec = time, remain_sec = time });
			}
			return list;
		}

		// The world bosses (SystemData_WorldBoss) and the lowest grade of each.
		public System.Collections.Generic.SortedDictionary<int, int> WorldBosses()
		{
			var bosses = new System.Collections.Generic.SortedDictionary<int, int>();
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_WorldBoss"))
			{
				int index = (int?)row["Index"] ?? 0, grade = (int?)row["BossGrade"] ?? 0, known;
				if (!bosses.TryGetValue(index, out known) || grade < known)
					bosses[index] = grade;
			}
			return bosses;
		}

		// An enum field as written in the JSON: its number or its name.
		static T Enum<T>(JsonNode value) where T : struct
		{
			T result;
			if (value == null)
				return default(T);
			if (value.GetValueKind() == JsonValueKind.Number)
				return (T)System.Enum.ToObject(typeof(T), (int)value);
			return System.Enum.TryParse(value.ToString(), true, out result) ? result : default(T);
		}
	}
}
