// Stand-in for the game's server: the game modes' rows it reads from data/ (dungeons, time cracks, world bosses, blood memory seasons, despair floors).
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameData
	{
		// The dungeon row of that index (dungeon.telrenix's SystemData_Dungeon), or null.
		public JsonNode Dungeon(int index)
		{
			return Find("dungeon.telrenix", "SystemData_Dungeon", "Index", index);
		}

		// The time crack row of that index (crack.10birds's SystemData_Crack), or null.
		public JsonNode Crack(int index)
		{
			return Find("crack.10birds", "SystemData_Crack", "Index", index);
		}

		// The world boss row of that index and grade (worldboss.10birds's SystemData_WorldBoss, which the boss's level loads), or null.
		public JsonNode WorldBoss(int index, int grade)
		{
			foreach (JsonNode row in Rows("worldboss.10birds", "SystemData_WorldBoss"))
			{
				if ((int?)row["Index"] == index && (int?)row["BossGrade"] == grade)
					return row;
			}
			return null;
		}

		// The despair floors of a league (despair.telrenix's SystemData_Despair rows of that QuestLevel), in their quests'
		// order: the client's list of floors.
		public System.Collections.Generic.List<JsonNode> DespairFloors(int league)
		{
			var floors = new System.Collections.Generic.List<JsonNode>();
			foreach (JsonNode row in Rows("despair.telrenix", "SystemData_Despair"))
			{
				if ((int?)row["QuestLevel"] == league)
					floors.Add(row);
			}
			floors.Sort((a, b) => ((int?)a["QuestIndex"] ?? 0).CompareTo((int?)b["QuestIndex"] ?? 0));
			return floors;
		}

		// The blood memory seasons (bloodmemory.10birds's SystemData_BloodMemory), in their order.
		public System.Collections.Generic.List<int> BloodMemorySeasons()
		{
			var seasons = new System.Collections.Generic.List<int>();
			foreach (JsonNode row in Rows("bloodmemory.10birds", "SystemData_BloodMemory"))
				seasons.Add((int?)row["Index"] ?? 0);
			return seasons;
		}

		// The despair floor of that quest and level (despair.telrenix's SystemData_Despair), or null.
		public JsonNode Despair(int quest, int level)
		{
			foreach (JsonNode row in Rows("despair.telrenix", "SystemData_Despair"))
			{
				if ((int?)row["QuestIndex"] == quest && (int?)row["QuestLevel"] == level)
					return row;
			}
			return null;
		}
	}
}
