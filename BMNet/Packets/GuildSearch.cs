/*
 * Request sends search_name; the response returns guild_list in the same GuildListData shape as
 * GuildList.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_SEARCH_REQ
	public class Req_GuildSearch : RequestBase
	{
		public string search_name;
	}

	// PROTOCOL_GUILD_SEARCH_RES
	public class Res_GuildSearch : ResponseBase
	{
		public List<GuildListData> guild_list;
	}
}
