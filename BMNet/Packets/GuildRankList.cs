/*
 * Empty request; the response returns a GuildRankListData list and remain_sec as an int.
 */
using System.Collections.Generic;

namespace BMNet
{
	// PROTOCOL_GUILD_RANK_LIST_REQ
	public class Req_GuildRankList : RequestBase
	{
	}

	// PROTOCOL_GUILD_RANK_LIST_RES
	public class Res_GuildRankList : ResponseBase
	{
		public List<GuildRankListData> list;
		public int remain_sec;
	}
}
