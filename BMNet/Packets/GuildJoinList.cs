/*
 * Empty request; the response returns a bool, invate_able, and the characters as GuildJoinListData
 * entries.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_JOIN_LIST_REQ
	public class Req_GuildJoinList : RequestBase
	{
	}

	// PROTOCOL_GUILD_JOIN_LIST_RES
	public class Res_GuildJoinList : ResponseBase
	{
		public bool invate_able;
		public List<GuildJoinListData> character_list;
	}
}
