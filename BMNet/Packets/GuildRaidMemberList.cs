/*
 * Empty request; the response returns mem_list as GuildBossMemberListData entries, and a missing
 * key leaves it null.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RAIDBOSS_MEMBER_LIST_REQ
	public class Req_GuildRaidMemberList : RequestBase
	{
	}

	// PROTOCOL_GUILD_RAIDBOSS_MEMBER_LIST_RES
	public class Res_GuildRaidMemberList : ResponseBase
	{
		public List<GuildBossMemberListData> mem_list;
	}
}
