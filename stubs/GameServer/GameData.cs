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

		// The first step (lowest Num) of a slot table of inventorydata (SystemData_InventorySlot, SystemData_PresetSlot); fallback when data/ has none.
		public int FirstSlot(string asset, int fallback)
		{
			int first = int.MaxValue;
			foreach (JsonNode row in Rows("inventorydata.telrenix", asset))
				first = Math.Min(first, (int?)row["Num"] ?? 0);
			return first == int.MaxValue ? fallback : first;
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
