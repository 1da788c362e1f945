/*
 * Empty request; the response returns member, a GuildMemberListData list shaped like the
 * OtherGuildMemberList answer.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_MEMBER_LIST_REQ
	public class Req_GuildMemberList : RequestBase
	{
	}

	// PROTOCOL_GUILD_MEMBER_LIST_RES
	public class Res_GuildMemberList : ResponseBase
	{
		public List<GuildMemberListData> member;
	}
}
