/*
 * Empty request; the response returns guild_list in the same GuildListData shape GuildSearch
 * returns.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_LIST_REQ
	public class Req_GuildList : RequestBase
	{
	}

	// PROTOCOL_GUILD_LIST_RES
	public class Res_GuildList : ResponseBase
	{
		public List<GuildListData> guild_list;
	}
}
