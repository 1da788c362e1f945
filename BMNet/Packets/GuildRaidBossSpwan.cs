/*
 * Request sends boss_index and a byte boss_level; the response returns remain_guild_coin.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_SPAWN_REQ
	public class Req_GuildRaidBossSpwan : RequestBase
	{
		public int boss_index;
		public byte boss_level;
	}

	// PROTOCOL_GUILD_RAIDBOSS_SPAWN_RES
	public class Res_GuildRaidBossSpwan : ResponseBase
	{
		public int remain_guild_coin;
	}
}
