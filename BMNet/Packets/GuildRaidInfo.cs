/*
 * Empty request; the response returns the raid state: a byte raid_type, boss spawn entries, a
 * timer, counts, points, my_rank and the bool getrewad, whose spelling is its JSON key.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_INFO_REQ
	public class Req_GuildRaidInfo : RequestBase
	{
	}

	// PROTOCOL_GUILD_RAIDBOSS_INFO_RES
	public class Res_GuildRaidInfo : ResponseBase
	{
		public byte raid_type;
		public int raid_boss_index;
		public List<GuildBossSpwanData> boss_spawn;
		public int remain_play_sec;
		public int play_count;
		public int minus_boss_hp;
		public int attack_point;
		public int help_point;
		public int my_rank;
		public bool getrewad;
	}
}
