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

		// A building's kind as its row writes it (MINE, CATACOMB, REFINERY, TEMPLE, GateOfEco).
		public static BMNet.ExpeditionType ExpeditionTypeOf(JsonNode row)
		{
			return Enum<BMNet.ExpeditionType>(row["Type"]);
		}
	}
}
