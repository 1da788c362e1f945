// Stand-in for the game's server: the quest rows it reads from data/.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameData
	{
		// The quest row of that index and difficulty (defaultdata's SystemData_Quest), or null.
		public JsonNode Quest(int index, int level)
		{
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Quest"))
			{
				if ((int?)row["Index"] == index && (int?)row["QuestLevel"] == level)
					return row;
			}
			return null;
		}

		// An int list field of a row (e.g. a quest's Monsters, DropItems).
		public static List<int> Ints(JsonNode row, string field)
		{
			List<int> result = new List<int>();
			JsonArray array = row == null ? null : row[field] as JsonArray;
			if (array != null)
			{
				foreach (JsonNode value in array)
					result.Add((int)value);
			}
			return result;
		}
	}
}
