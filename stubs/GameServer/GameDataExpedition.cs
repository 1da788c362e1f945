// Stand-in for the game's server: the expedition data it reads (buildings' levels, their buffs, the time shields).
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameData
	{
		// A building's row at a level (SystemData_Expedition), or null.
		public JsonNode Expedition(int index, int level)
		{
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Expedition"))
			{
				if ((int?)row["Index"] == index && (int?)row["Level"] == level)
					return row;
			}
			return null;
		}

		// How long a buff lasts, in seconds (SystemData_Buff's KeepTime; 0 when data/ lacks it).
		public int BuffTime(int type)
		{
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Buff"))
			{
				if ((int?)row["Type"] == type)
					return (int?)row["KeepTime"] ?? 0;
			}
			return 0;
		}

		// The character level an amount of EXP is (SystemData_Player: the row whose Start_Exp..End_Exp holds it, else the highest).
		public int Level(long exp)
		{
			int level = 0, highest = 1;
			foreach (JsonNode row in Rows("defaultdata.telrenix", "SystemData_Player"))
			{
				int at = (int?)row["Level"] ?? 1;
				highest = System.Math.Max(highest, at);
				if (exp >= ((long?)row["Start_Exp"] ?? 0) && exp < ((long?)row["End_Exp"] ?? 0))
					level = at;
			}
			return level > 0 ? level : highest;
		}

		// A building's kind as its row writes it (MINE, CATACOMB, REFINERY, TEMPLE, GateOfEco).
		public static BMNet.ExpeditionType ExpeditionTypeOf(JsonNode row)
		{
			return Enum<BMNet.ExpeditionType>(row["Type"]);
		}
	}
}
