// Stand-in for the game's server: the system data it reads, from the same data/ bundles (JSON) the client loads.
using System;
using System.IO;
using BMNet;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class GameData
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
		JArray Rows(string bundle, string asset)
		{
			string path = Path.Combine(folder, bundle + ".json");
			if (!File.Exists(path))
				return new JArray();
			JObject assets = JObject.Parse(File.ReadAllText(path));
			JObject table = assets[asset] as JObject;
			JArray rows = table == null ? null : table["data"] as JArray;
			return rows ?? new JArray();
		}

		// The item a new character of that weapon type starts with: the lowest-grade, lowest-index weapon row of the type,
		// or item 1000 + type when data/ has none.
		public int StartingWeapon(ItemType weapon)
		{
			int best = 1000 + (int)weapon, bestGrade = int.MaxValue;
			foreach (JToken row in Rows("defaultdata.telrenix", "SystemData_Item"))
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
			foreach (JToken row in Rows("inventorydata.telrenix", asset))
				first = Math.Min(first, (int?)row["Num"] ?? 0);
			return first == int.MaxValue ? fallback : first;
		}

		// An enum field as written in the JSON: its number or its name.
		static T Enum<T>(JToken value) where T : struct
		{
			T result;
			if (value == null)
				return default(T);
			if (value.Type == JTokenType.Integer)
				return (T)System.Enum.ToObject(typeof(T), (int)value);
			return System.Enum.TryParse((string)value, true, out result) ? result : default(T);
		}
	}
}
