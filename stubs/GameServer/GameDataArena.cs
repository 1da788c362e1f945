// Stand-in for the game's server: the arena rows it reads from data/.
using System.Text.Json.Nodes;
using BMNet;

namespace GameServer
{
	public partial class GameData
	{
		// The arena row of that match type (arenadata's SystemData_Arena), or null.
		public JsonNode Arena(MatchType type)
		{
			foreach (JsonNode row in Rows("arenadata.telrenix", "SystemData_Arena"))
			{
				if (Enum<MatchType>(row["Type"]) == type)
					return row;
			}
			return null;
		}
	}
}
