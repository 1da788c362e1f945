// Stand-in for the game's server: the system data of guilds it reads (guild levels, member limits, rank rewards, raids and their rewards) and the player levels.
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class GameData
	{
		const string DefaultData = "defaultdata.telrenix";

		// The row of a defaultdata table whose int field has that value, or null.
		JsonNode Row(string asset, string field, int value)
		{
			foreach (JsonNode row in Rows(DefaultData, asset))
			{
				if ((int?)row[field] == value)
					return row;
			}
			return null;
		}

		public JsonNode Player(int level)
		{
			return Row("SystemData_Player", "Level", level);
		}

		public JsonNode GuildLevel(int level)
		{
			return Row("SystemData_GuildLevel", "Level", level);
		}

		// The member limit step of that limit, and the first step above it (null past the last).
		public JsonNode MemberLimit(int limit)
		{
			return Row("SystemData_GuildMemberLimit", "MemberLimit", limit);
		}

		public JsonNode NextMemberLimit(int limit)
		{
			foreach (JsonNode row in Rows(DefaultData, "SystemData_GuildMemberLimit"))
			{
				if (Int(row, "MemberLimit") > limit)
					return row;
			}
			return null;
		}

		// The first member limit step: a new guild's limit.
		public int FirstMemberLimit()
		{
			JsonArray rows = Rows(DefaultData, "SystemData_GuildMemberLimit");
			return rows.Count == 0 ? 0 : Int(rows[0], "MemberLimit");
		}

		// The rank reward row covering that rank, or null.
		public JsonNode GuildRank(int rank)
		{
			foreach (JsonNode row in Rows(DefaultData, "SystemData_GuildRank"))
			{
				if (Int(row, "MinRank") <= rank && rank <= Int(row, "MaxRank"))
					return row;
			}
			return null;
		}
	
		// The raid row of a boss at a difficulty (from 1), or null.
		public JsonNode GuildRaid(int bossIndex, int difficulty)
		{
			foreach (JsonNode row in Rows(DefaultData, "SystemData_GuildRaid"))
			{
				if (Int(row, "RaidIndex") == bossIndex && Int(row, "Difficulty") == difficulty)
					return row;
			}
			return null;
		}

		public JsonNode GuildRaidReward(int index)
		{
			return Row("SystemData_GuildRaidReward", "Index", index);
		}
	}
}
