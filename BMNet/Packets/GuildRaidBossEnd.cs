/*
 * Request sends boss_index and a byte boss_level (0 to 255); the response is empty.
 */
namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_END_REQ
	public class Req_GuildRaidBossEnd : RequestBase
	{
		public int boss_index;
		public byte boss_level;
	}

	// PROTOCOL_GUILD_RAIDBOSS_END_RES
	public class Res_GuildRaidBossEnd : ResponseBase
	{
	}
}
