/*
 * Request names a guild by an int guild_sn, as GuildJoin does; the response returns member in the
 * same shape as GuildMemberList.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_OTHER_GUILD_MEMBER_LIST_REQ
	public class Req_OtherGuildMemberList : RequestBase
	{
		public int guild_sn;
	}

	// PROTOCOL_OTHER_GUILD_MEMBER_LIST_RES
	public class Res_OtherGuildMemberList : ResponseBase
	{
		public List<GuildMemberListData> member;
	}
}
