/*
 * Request picks a boss by boss_index and a byte boss_level and lists friends as long values; the
 * response returns comrade and boss spawn lists.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_START_REQ
	public class Req_GuildRaidBossCreate : RequestBase
	{
		public int boss_index;
		public byte boss_level;
		public List<long> friends;
	}

	// PROTOCOL_GUILD_RAIDBOSS_START_RES
	public class Res_GuildRaidBossCreate : ResponseBase
	{
		public List<SpawnComradeData> comrade_data;
		public List<SpawnBossData> boss_data;
	}
}
