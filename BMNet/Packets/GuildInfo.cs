/*
 * Empty request; the response describes a guild with four strings, nine ints and a GuildPostData
 * list. A reply without the post key leaves post null, so a reader must check it before iterating.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_INFO_REQ
	public class Req_GuildInfo : RequestBase
	{
	}

	// PROTOCOL_GUILD_INFO_RES
	public class Res_GuildInfo : ResponseBase
	{
		public string guild_name;
		public string master_name;
		public int guild_lev;
		public int member_count;
		public int limit_count;
		public string notice;
		public string introduce;
		public int coin;
		public int rank_no;
		public int fame;
		public int grade;
		public int attend_time;
		public int reward_level;
		public List<GuildPostData> post;
	}
}
